/*
 * A Xamarin.Forms content view whose layout comes entirely from its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DrameMex.Mobile.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ResultPageTwo : ContentView
    {
        public ResultPageTwo()
        {
            // Builds the XAML-defined elements; without this call the view stays empty.
            InitializeComponent();
        }
    }
}
