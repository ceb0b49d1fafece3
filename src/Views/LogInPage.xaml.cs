/*
 * Loads the log-in form, then binds it to a LogInViewModel that receives this page.
 */
using DrameMex.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DrameMex.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LogInPage : ContentPage
    {
        public LogInPage()
        {
            InitializeComponent();
            BindingContext = new LogInViewModel(this);
        }
    }
}
