/*
 * Boots the mobile app by recording display info and showing a splash page whose completion
 * callback routes an incoming rating link to the rating page. The app also subscribes to messages
 * that show error dialogs, toasts or reroute new link data. Links received while running are
 * parsed into rating data and restart the splash flow. Unparseable links send an error message,
 * which the constructor's subscription displays.
 */
using System;
using DrameMex.Mobile.Services;
using DrameMex.Mobile.Utilities;
using DrameMex.Mobile.Views;
using System.Threading.Tasks;
using DrameMex.Mobile.Extensions;
using DrameMex.Mobile.Models;
using DrameMex.Mobile.Models.Messages;
using DrameMex.Mobile.Models.Navigation;
using DrameMex.Mobile.Views.Pages;
using DrameMex.Mobile.Views.Popups;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DrameMex.Mobile
{
    public partial class App : Application
    {
        /// <summary>
        /// Shared app-wide; an empty instance exists from startup.
        /// </summary>
        public static CurrentUser CurrentUser { get; set; } = new CurrentUser();

        public App(RatingPageData fromLink)
        {
            // Set before InitializeComponent so size helpers already have display info.
            SizeHelper.DisplayInfo = DeviceDisplay.MainDisplayInfo;
            
            InitializeComponent();

            MainPage = new SplashPage(async () => await OnSystemReady(fromLink));
            
            MainPage.SizeChanged += SizeHelper.MainPageOnSizeChanged;
            
            // Subscriptions use the empty-string key, matching the Send in
            // OnAppLinkRequestReceived, so its error message reaches this dialog.
            MessagingCenter.Subscribe<ErrorMessage>(this, string.Empty, async msg => await PopupNavigation.Instance.PushAsync(new GeneralErrorDialog(msg), true));
            MessagingCenter.Subscribe<ToastMessage>(this, string.Empty, async msg => await ToastPopup.Show(msg.Message, ToastType.Info));
            // A RatingPageData message takes the same route as a launch link, without a splash
            // page.
            MessagingCenter.Subscribe<RatingPageData>(this, string.Empty, async linkData => await OnSystemReady(linkData));
        }


        private async Task OnSystemReady(RatingPageData fromLink)
        {
            // Without link data nothing is done here.
            if (fromLink != null)
            {
                // The rater is initialized before the shell and rating page are created.
                await DependencyService.Get<CurrentUserService>().InitializeRater(fromLink.ParticipantId);
                Current.MainPage = new AppShell();
                await Shell.Current.GotoPage<RatePage>(fromLink);
            }
        }

        protected override void OnAppLinkRequestReceived(Uri uri)
        {
            try
            {
                // A null result becomes a FormatException so the catch treats it like any parse
                // failure.
                var rateData = UrlConverter.PrepareRaterPageData(uri.ToString()) ?? throw new FormatException(uri.ToString());
                MainPage = new SplashPage(async () => await OnSystemReady(rateData));
            }
            catch
            {
                MessagingCenter.Send(new ErrorMessage
                    {Title = "Could not open link", Message = "We could not open this link. The link is in a incorrect format"},
                    string.Empty);
            }

            base.OnAppLinkRequestReceived(uri);
        }

        protected override void OnStart()
        {
            AppCenter.Start("ios=<ios-app-secret>;android=<android-app-secret>;",
                typeof(Analytics), typeof(Crashes));
        }
    }
}
