/*
 * Code-behind for a Xamarin.Forms view that only loads its compiled XAML layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DrameMex.Mobile.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ResultPageOne : ContentView
    {
        public ResultPageOne()
        {
            // Elements named in the XAML stay null until this call returns.
            InitializeComponent();
        }
    }
}
