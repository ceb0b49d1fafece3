/*
 * Code-behind for a page that binds to its own new PreviewQuestionnaireViewModel and clears the
 * list's selection after each tap.
 */
using Xamarin.Forms;
using DrameMex.Mobile.ViewModels;

using Xamarin.Forms.Xaml;

namespace DrameMex.Mobile.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PreviewQuestionnairePage : ContentPage
    {
        public PreviewQuestionnairePage ()
        {
            InitializeComponent ();
            // Each page instance creates a fresh view model, so no state is shared between pages.
            BindingContext = new PreviewQuestionnaireViewModel();
            ListView.ItemTapped += ListView_ItemTapped;
        }
        
        void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item == null)
                return;
            var control = sender as ListView;
            if (control != null)
            {
                // Resetting SelectedItem removes the highlight, so the same row can be tapped
                // again.
                control.SelectedItem = null;
            }
        }
    }
}
