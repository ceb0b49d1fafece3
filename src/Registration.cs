/*
 * Fills the Xamarin.Forms dependency container and registers Shell navigation routes from one
 * static entry point. Services are registered before routes. Within the services, LanguageService
 * is registered ahead of LazyText, which is built from it.
 */
using System.Net.Http;
using DrameMex.Mobile.Models;
using DrameMex.Mobile.Services;
using DrameMex.Mobile.ViewModels.Base;
using DrameMex.Mobile.Views;
using DrameMex.Mobile.Views.Pages;
using Xamarin.Forms;

namespace DrameMex.Mobile
{
    public static class Registration
    {
        /// <summary>
        /// Call this before any page resolves a service or navigates by route name.
        /// </summary>
        public static void Register()
        {
            RegisterServices();

            RegisterNavigationRoutes();
        }

        private static void RegisterServices()
        {
            DependencyService.Register<HttpClient>();
            // RegisterSingleton stores this already created instance, so the Get on the next line
            // can find it.
            DependencyService.RegisterSingleton(new LanguageService()); //General
            // LazyText receives the same LanguageService instance that later Get calls return.
            // Moving this line above the previous one would leave nothing registered for that Get
            // to find.
            DependencyService.RegisterSingleton(new LazyText(DependencyService.Get<LanguageService>(DependencyFetchTarget.GlobalInstance))); //General
            DependencyService.Register<StyleService>(); //General
            DependencyService.Register<ApiService>(); //General
            DependencyService.Register<CurrentUserService>();  //General

            DependencyService.RegisterSingleton(new NavigationData());
        }

        private static void RegisterNavigationRoutes()
        {
            // Each route string is the page class name, so callers can navigate with
            // nameof(SomePage).
            Routing.RegisterRoute(nameof(AppTypePage), typeof(AppTypePage));
            Routing.RegisterRoute(nameof(CreateAccountPage), typeof(CreateAccountPage));
            Routing.RegisterRoute(nameof(DashboardPage), typeof(DashboardPage));
            Routing.RegisterRoute(nameof(EditProfilePage), typeof(EditProfilePage));
            Routing.RegisterRoute(nameof(LogInPage), typeof(LogInPage));
            Routing.RegisterRoute(nameof(WebViewPage), typeof(WebViewPage));
            Routing.RegisterRoute(nameof(StartQuestionnairePage), typeof(StartQuestionnairePage));
            Routing.RegisterRoute(nameof(OnGoingRoundPage), typeof(OnGoingRoundPage));
            Routing.RegisterRoute(nameof(PreviewQuestionnairePage), typeof(PreviewQuestionnairePage));
            Routing.RegisterRoute(nameof(AddOrUpdateRaterPage), typeof(AddOrUpdateRaterPage));
            Routing.RegisterRoute(nameof(ManageRatersPage), typeof(ManageRatersPage));
            Routing.RegisterRoute(nameof(ResultPage), typeof(ResultPage));
            Routing.RegisterRoute(nameof(RatePage), typeof(RatePage));
            Routing.RegisterRoute(nameof(ThankYouPage), typeof(ThankYouPage));
        }
    }
}
