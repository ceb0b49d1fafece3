/*
 * Code-behind for a Xamarin.Forms view whose layout comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using MvvmHelpers;
using Newtonsoft.Json;


namespace DrameMex.Mobile.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditProfileViewTwo : ContentView
    {
        public EditProfileViewTwo()
        {
            // Builds the controls defined in XAML; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
