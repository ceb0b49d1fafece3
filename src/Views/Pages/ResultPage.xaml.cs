/*
 * Compiled XAML page that builds its controls and binds them to a new ResultViewModel.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DrameMex.Mobile.ViewModels;

namespace DrameMex.Mobile.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ResultPage : ContentPage
    {
        public ResultPage()
        {
            InitializeComponent();
            // Each page instance gets its own view model, so result state is not shared.
            this.BindingContext = new ResultViewModel();
        }
    }
}
