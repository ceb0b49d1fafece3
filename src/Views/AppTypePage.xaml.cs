using System;
using DrameMex.Mobile.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DrameMex.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppTypePage : ContentPage
    {
        AppTypeViewModel _vm { get; set; }

        public AppTypePage()
        {
            InitializeComponent();

            BindingContext = _vm = new AppTypeViewModel();


            var pos = 0;
            IntroText.Text = _vm.TxtIntroText1;

            // Fires every ten seconds while the page is shown; it stops once the page is left. Each
            // tick scrolls the carousel to the next index and switches the intro text between the
            // two view-model strings.
            Device.StartTimer(TimeSpan.FromSeconds(10), () =>
            {
                AppTypeCarousel.ScrollTo(pos, position: ScrollToPosition.MakeVisible);
                IntroText.Text = _vm.TxtIntroText1.Equals(IntroText.Text)
                    ? _vm.TxtIntroText2
                    : _vm.TxtIntroText1;
                // Only ever increases. The carousel is set to Loop, and the code relies on that to
                // handle indexes past the end.
                pos++;

                return Parent != null;
            });
        }

        void CorporateClicked(System.Object sender, System.EventArgs e)
        {
            // Fades in the access-code box, which starts at opacity 0. The Corporate button's
            // command runs separately through its binding.
            CodeView.FadeTo(1, 500);
        }
    }
}
