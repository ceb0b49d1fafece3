using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DrameMex.Mobile.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DashboardPage : ContentPage
    {
        public DashboardPage()
        {
            // InitializeComponent loads the XAML-defined layout; must run before accessing named
            // elements.
            InitializeComponent();
        }
    }
}
