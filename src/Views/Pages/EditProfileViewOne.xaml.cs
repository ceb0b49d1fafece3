/*
 * Code-behind for a XAML content view, compiled at build time, that adds no behavior of its own.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using DrameMex.Mobile.Services;

namespace DrameMex.Mobile.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditProfileViewOne : ContentView
    {
        public EditProfileViewOne()
        {
            // Builds the controls declared in the paired XAML, so named elements exist only after
            // this call.
            InitializeComponent();
        }
    }
}
