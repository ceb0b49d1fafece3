/*
 * Builds the reset-password screen from its compiled XAML and binds that screen to a fresh view
 * model.
 */
using DrameMex.Mobile.Service.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DrameMex.Mobile.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ResetPasswordPage : ContentPage
    {
        public ResetPasswordPage()
        {
            InitializeComponent();
            // Each page instance creates its own view model rather than reusing one.
            BindingContext = new ResetPasswordViewModel();
        }
    }
}
