/*
 * Backs the shell menu: its translated labels, logout and theme reload. LogOut first tells the
 * server and then clears the stored user. It replaces App.CurrentUser and lets
 * CurrentUserService.Initialize decide the new main page. OnRefreshTheme fetches the style again,
 * the default private theme without a team or the team's theme and logo with one. It then rebuilds
 * AppShell.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using DrameMex.Mobile.Services;
using DrameMex.Mobile.Utilities;
using DrameMex.Mobile.Views;
using Xamarin.Forms;

namespace DrameMex.Mobile.ViewModels
{
    public class AppShellViewModel : ViewModelBase
    {
        public string TxtLogOut => Translate("Log out");
        public string TxtReloadTheme => Translate("Reload theme");
        public string TxtEditProfile => Translate("Edit profile");
        public string TxtDashboard => Translate("Dashboard");
        public string TxtInterpretYourResult => Translate("Interpret your result");
        public string TxtHelp => Translate("Help");
        public string TxtHowToUseTheApp => Translate("How to use the app");


        public ICommand LogOutCommand => new Command(async () => await LogOut());
        private ApiService _apiService;
        public ICommand RefreshThemeCommand => new Command(async () => await OnRefreshTheme());
        public AppShellViewModel()
        {
            Title = "Brightpath - Mobile";
            _apiService = DependencyService.Get<ApiService>();
        }

        private async Task LogOut()
        {
            // ParticipantID is read here, before App.CurrentUser is replaced two lines later.
            // After the replacement the ID would no longer be available.
            await _apiService.LogOutAsync(App.CurrentUser.Participant.ParticipantID);
            LocalStorage.ResetUser();
            App.CurrentUser = new Models.CurrentUser();
            var currentUserService = DependencyService.Get<CurrentUserService>();
            var page = await currentUserService.Initialize();
            Application.Current.MainPage = page;
        }

        private async Task OnRefreshTheme()
        {
            if (App.CurrentUser.TeamId == null)
            {
                // Without a team only the StyleTheme on App.CurrentUser is replaced; StyleService
                // is not used on this branch.
                App.CurrentUser.StyleTheme = new Models.StyleTheme( await _apiService.GetDefaultColorTheme(AppType.Private));
            }
            else
            {
                var theme = await _apiService.GetColorTheme(App.CurrentUser.TeamId.Value);
                // A null team theme leaves the style as it was, but the shell is still rebuilt
                // below.
                if (theme != null)
                {
                    var styleService = DependencyService.Get<StyleService>();
                    var logoArray = await _apiService.GetLogo(App.CurrentUser.TeamId.Value);
                    // An empty logo array falls back to the default logo before the style is
                    // saved.
                    if (logoArray.Length <= 0)
                    {
                        logoArray = styleService.GetDefaultLogo();
                    }
                    styleService.SaveStyle(theme, logoArray);
                    styleService.ApplyStyle();
                }
            }
            // A new AppShell is built so that pages bound to Theme read the updated style.
            Application.Current.MainPage = new AppShell();
        }
    }
}
