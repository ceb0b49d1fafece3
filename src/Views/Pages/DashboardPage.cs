using DrameMex.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DrameMex.Mobile.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DashboardPage : ContentPage
    {
        private DashboardViewModel _vm;
        public DashboardPage()
        {
            InitializeComponent();
            // The same instance is kept in _vm so OnAppearing can call Init on the bound view
            // model.
            BindingContext = _vm = new DashboardViewModel();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance, so returning to this page reloads the data; exceptions
            // here are unobserved because OnAppearing is async void.
            await _vm.Init();

        }
    }
}
