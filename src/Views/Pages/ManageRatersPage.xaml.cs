using DrameMex.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DrameMex.Mobile.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ManageRatersPage : ContentPage
    {
        public ManageRatersPage()
        {
            InitializeComponent();
            BindingContext = new ManageRatersViewModel();
        }

        // The selection is cleared so that the same rater can be tapped again after coming back.
        private void OnItemTapped(object sender, ItemTappedEventArgs e) => ((ListView)sender).SelectedItem = null;
    }
}
