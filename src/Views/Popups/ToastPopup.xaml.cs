/*
 * Shows a short message as a popup coloured from the current user's theme, which removes itself
 * about two seconds later. Show builds, pushes and schedules removal of the toast, returning once
 * it is pushed without waiting for the close.
 */
namespace DrameMex.Mobile.Views.Popups;

using System;
using System.Linq;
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
        var toast = new ToastPopup(message, type);
        await PopupNavigation.Instance.PushAsync(toast);
        
        // Auto-close this toast, not the popup on top, after 2 seconds on the UI thread
        _ = Task.Delay(2000).ContinueWith(_ => Device.BeginInvokeOnMainThread(async () =>
        {
            // The toast may already be gone, for example after a PopAllAsync elsewhere, so removal
            // runs only while it is still on the stack.
            if (PopupNavigation.Instance.PopupStack.Contains(toast))
                await PopupNavigation.Instance.RemovePageAsync(toast);
        }));
    }

    public ToastPopup(string message, ToastType type)
    {
        InitializeComponent();
        MessageText.Text = message;
        // Theme colours are hex strings read from App.CurrentUser, so a user must be set before
        // any toast is built.
        MessageText.TextColor = Color.FromHex(App.CurrentUser.StyleTheme.Colors.ToastTextColor);
        
        // Types other than Info and Error leave the frame's background unchanged.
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
