/*
 * Sets up the app shell, opening on the dashboard and adding a flyout entry for each of the
 * current user's organization links.
 */
using DrameMex.Mobile.Models.Api;
using DrameMex.Mobile.Utilities;
using DrameMex.Mobile.ViewModels;
using DrameMex.Mobile.Views.Pages;
using Xamarin.Forms;

namespace DrameMex.Mobile.Views
{
    public partial class AppShell : Shell
    {
        public AppShell()
        {
            InitializeComponent();
            BindingContext = new AppShellViewModel();
            CurrentItem = DashboardMenuItem;
            App.CurrentUser.Organization.Links.Do(item =>
                {

                    // The DataTemplate builds each WebViewPage only when its entry is opened, and
                    // the page gets the HTML-encoded URL.
                    LinkFlyout.Items.Add(new ShellContent { Title = item.Name, ContentTemplate = new DataTemplate(() => new WebViewPage(System.Web.HttpUtility.HtmlEncode(item.Url))) });
                });  

        }


        protected override bool OnBackButtonPressed()
        {

            return base.OnBackButtonPressed();
        }

    }

}
