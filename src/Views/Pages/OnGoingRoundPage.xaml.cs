/*
 * Shows an ongoing round, with its data bound to a view model.
 */
using DrameMex.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DrameMex.Mobile.Views.Pages {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OnGoingRoundPage : ContentPage {
        public OnGoingRoundPage() {
            // The view model gets this page and is set before the XAML elements are created.
            BindingContext = new OnGoingRoundViewModel(this);
            InitializeComponent();
        }
    }
}
