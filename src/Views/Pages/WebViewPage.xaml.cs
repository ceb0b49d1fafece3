using DrameMex.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DrameMex.Mobile.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WebViewPage : ContentPage
    {
        private WebViewPageViewModel _vm { get; set; }

        /// <summary>
        /// Used when you want to display this page as full page like login page
        /// </summary>
        public WebViewPage(string url)
        {
            // This instance never calls InitializeComponent; a second page built with inAppNav
            // true replaces MainPage instead, so this object is left unused.
            Application.Current.MainPage = new WebViewPage(url, true);
        }

        /// <summary>
        /// Use this constructor dramemex want to open this page in the navigation system
        /// </summary>
        public WebViewPage(string webUrl, bool inAppNav)
        {
            InitializeComponent();
            // The XAML binds Url and BackCommand, so the view model must be the binding context.
            BindingContext = _vm = new WebViewPageViewModel();
            _vm.Url = webUrl;
            _vm.InAppNavigation = inAppNav;
        }
    }
}
