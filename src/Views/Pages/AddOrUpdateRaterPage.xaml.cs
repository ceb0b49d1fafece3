/*
 * Builds a Xamarin.Forms page from its compiled XAML, then binds it to a newly created view model.
 */
using DrameMex.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DrameMex.Mobile.Views.Pages {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddOrUpdateRaterPage : ContentPage {
        public AddOrUpdateRaterPage() {
            InitializeComponent();
            // Each page instance gets its own view model, so no state is shared between separate
            // openings.
            BindingContext = new AddOrUpdateRaterViewModel();
        }
    }
}
