/*
 * Shows an error popup whose title and text come from an ErrorMessage, with a generic fallback
 * sentence, and closes popups when OK is tapped.
 */
using DrameMex.Mobile.Models.Messages;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DrameMex.Mobile.Views.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GeneralErrorDialog : PopupPage
    {
        public GeneralErrorDialog(ErrorMessage errorMessage)
        {
            InitializeComponent();
            // Only a null Message gets the fallback, and an empty string is shown as is.
            ErrorMessage.Text = errorMessage.Message == null ? "Something went wrong, please try again later" : errorMessage.Message;
            ErrorTitle.Text = string.IsNullOrEmpty(errorMessage.Title) ? "Something went wrong, please try again later" : errorMessage.Title;
        }

        async void OkButton_Clicked(object sender, EventArgs e)
        {
            // Pops every popup on the stack, not just this one.
            await PopupNavigation.Instance.PopAllAsync();
        }
    }
}
