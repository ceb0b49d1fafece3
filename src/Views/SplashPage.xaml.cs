/*
 * Shows a splash screen that pulses the logo while the start page is resolved. When the page
 * appears, animation and initialization run together; initialization cancels the shared token,
 * makes the resolved page the application's main page and invokes the ready callback.
 */
using DrameMex.Mobile.Models;
using DrameMex.Mobile.Services;
using DrameMex.Mobile.Utilities;
using System;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DrameMex.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SplashPage : ContentPage
    {
        private Page _startPage;
        private CancellationTokenSource _tokenSource = null;
        private Action _systemReady;
        public SplashPage(Action systemReady)
        {
            _systemReady = systemReady;
            BindingContext = this;
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            TryInitializeBackgroundColor();

            _tokenSource = new CancellationTokenSource();
            // WhenAll completes only once the animation loop notices cancellation after its
            // current cycle.
            await Task.WhenAll(ScaleAnimation(_tokenSource.Token), Init());
        }

        private void TryInitializeBackgroundColor()
        {
            var color = Preferences.Get(SharedPreferencesKeys.DefaultSplashColor, null);
            // A missing preference or the value "red" leaves the background unchanged.
            if (color.HasValue() && color != "red")
            {
                BackgroundColor = Color.FromHex(color);
            }
        }

        private async Task Init()
        {
            Registration.Register();
            _startPage = await DependencyService.Get<CurrentUserService>().Initialize();
            // Cancelling here stops the animation loop at its next check.
            _tokenSource.Cancel();

            Application.Current.MainPage = _startPage;
            _systemReady?.Invoke();
        }

        private async Task ScaleAnimation(CancellationToken cancellation)
        {
            // Cancellation is checked only between cycles, so a started cycle runs its full 5000
            // ms.
            while (!cancellation.IsCancellationRequested)
            {
                await Logo.ScaleTo(0.3, 3000, Easing.SinInOut);
                await Logo.ScaleTo(0.5, 2000, Easing.Linear);
            }
        }
    }
}
