/*
 * Loads the page's XAML layout, binds a new view model and hides the navigation bar.
 */
using DrameMex.Mobile.ViewModels;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace DrameMex.Mobile.Pages
{
    public partial class LinkedInLoginPage : ContentPage
    {
        public LinkedInLoginPage()
        {
            InitializeComponent();
            // Each page instance gets its own view model.
            BindingContext = new LinkedInLoginViewModel();
            NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
