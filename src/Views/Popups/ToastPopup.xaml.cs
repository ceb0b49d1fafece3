namespace DrameMex.Mobile.Views.Popups;

using System;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Pages;
using DrameMex.Mobile.Models.Messages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class ToastPopup : PopupPage
{
    public static async Task Show(string message, ToastType type = ToastType.Info)
    {
        await PopupNavigation.Instance.PushAsync(new ToastPopup(message, type));
        
        // Auto-close after 2 seconds
        _ = Task.Delay(2000).ContinueWith(async _ =>
        {
           await PopupNavigation.Instance.PopAsync();
        });
    }

    /// <summary>
    /// Needs App.CurrentUser with a style theme; a ToastType other than Info or Error keeps the
    /// frame's default background.
    /// </summary>
    public ToastPopup(string message, ToastType type)
    {
        InitializeComponent();
        MessageText.Text = message;
        MessageText.TextColor = Color.FromHex(App.CurrentUser.StyleTheme.Colors.ToastTextColor);
        
        switch (type)
        {
            case ToastType.Info:
                ToastFrame.BackgroundColor = Color.FromHex(App.CurrentUser.StyleTheme.Colors.ToastInfoColor);
                break;
            case ToastType.Error:
                ToastFrame.BackgroundColor = Color.FromHex(App.CurrentUser.StyleTheme.Colors.ToastErrorColor);
                break;
        }
    }
}
