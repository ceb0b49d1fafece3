/*
 * Code-behind for a XAML page that builds its layout, then binds it to a new
 * StartQuestionnaireViewModel.
 */
using DrameMex.Mobile.ViewModels;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DrameMex.Mobile.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StartQuestionnairePage : ContentPage
    {
        public StartQuestionnairePage()
        {
            InitializeComponent();

            // Each page instance gets its own view model, set after the XAML elements exist.
            BindingContext = new StartQuestionnaireViewModel();
        }
    }
}
