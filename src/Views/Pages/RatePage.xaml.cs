/*
 * Builds the page's controls from its compiled XAML, then gives the page a new RateViewModel as
 * the source for its bindings.
 */
using DrameMex.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DrameMex.Mobile.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RatePage : ContentPage
    {
        public RatePage()
        {
            InitializeComponent();
            BindingContext = new RateViewModel();
        }
    }
}
