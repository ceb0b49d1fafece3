/*
 * Xamarin.Forms page code-behind that builds its compiled XAML, then sets a new ThankYouViewModel
 * as the binding context.
 */
using DrameMex.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DrameMex.Mobile.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ThankYouPage : ContentPage
    {
        public ThankYouPage()
        {
            InitializeComponent();

            this.BindingContext = new ThankYouViewModel();
        }
    }
}
