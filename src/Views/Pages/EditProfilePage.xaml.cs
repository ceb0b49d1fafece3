/*
 * Keeps its view model in a field so that OnAppearing can reach it. Init runs each time the page
 * appears, so coming back to the page refetches the profile and lists and overwrites unsaved field
 * edits.
 */
using DrameMex.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DrameMex.Mobile.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditProfilePage : ContentPage
    {
        private EditProfileViewModel _vm;

        public EditProfilePage()
        {
            InitializeComponent();
            BindingContext = _vm = new EditProfileViewModel();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            await _vm.Init();
        }
    }
}
