/*
 * Backs the login page: it exposes translated labels, the bound username and password, and
 * commands that replace the application's main page. A password login asks the API for a
 * participant. On failure it sends an error message. On a positive participant ID it copies the
 * current team, stores the user locally and in App.CurrentUser, then shows the page the
 * current-user service initializes. Account creation is allowed only while the organization has
 * room for another participant.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using DrameMex.Mobile.Models;
using DrameMex.Mobile.Models.Messages;
using DrameMex.Mobile.Pages;
using DrameMex.Mobile.Services;
using DrameMex.Mobile.Utilities;
using DrameMex.Mobile.Views;
using DrameMex.Mobile.Views.Pages;
using Xamarin.Forms;

namespace DrameMex.Mobile.ViewModels
{
    public class LogInViewModel : ViewModelBase
    {
        private string _username;
        private string _password;
        private bool _inPrivateMode;
        private Page _page;

        public LogInViewModel(Page page)
        {
            _page = page;
            // Private mode is fixed from the app type already held by App.CurrentUser, which must
            // be set before this page is built or this line throws.
            InPrivateMode = App.CurrentUser.AppType.Equals(AppType.Private);
        }

        #region Texts

        public string TxtUserName => Translate("Username");
        public string TxtPassword => Translate("Password");
        public string TxtLogIn => Translate("Log in");
        public string TxtLinkedIn => Translate("LinkedIn");
        public string TxtCreateAccount => Translate("Create account");
        public string TxtHelp => Translate("Need help");
        public string TxtResetPassword => Translate("Forgot password?");
        public string TxtGoBack => Translate("Go Back");

        #endregion

        #region Properties

        public string Username
        {
            get => _username;
            set => SetProperty(ref _username, value);
        }

        public string Password
        {
            get => _password;
            set => SetProperty(ref _password, value);
        }

        public bool InPrivateMode
        {
            get => _inPrivateMode;
            set => SetProperty(ref _inPrivateMode, value);
        }

        #endregion

        #region Commands

        /// <summary>
        /// Each read of a command property builds a new Command whose lambda awaits the matching
        /// private method; the methods that only navigate return completed tasks to fit this shape.
        /// </summary>
        public ICommand LogInCommand => new Command(async () => { await LogIn(); });
        public ICommand ResetPasswordCommand => new Command(async () => { await ResetPassword(); });
        public ICommand CreateAccountCommand => new Command(async () => { await CreateAccount(); });
        public ICommand HelpCommand => new Command(async () => { await Help(); });
        public ICommand GoBackCommand => new Command(async () => { await GoBack(); });

        public ICommand LinkedInLoginCommand => new Command(async () => { await LinkedInLogin(); });

        #endregion

        #region Methods

        private async Task LogIn()
        {
            // IsBusy is cleared again both on the failure return and at the normal end.
            IsBusy = true;
            var participant = await ApiService.LoginAsync(Username, Password);
            if (participant == null)
            {
                // The API's last error text wins; the generic incorrect-username text is shown
                // only when that is null.
                MessagingCenter.Send(new ErrorMessage
                {
                    Title = LazyText.TxtLoginFailed,
                    Message = ApiService.LastApiError ?? LazyText.TxtIncorrectUserName
                }, string.Empty);
                IsBusy = false;
                return;
            }

            // A participant with an ID of zero or less is neither stored nor reported, so the user
            // stays on this page with IsBusy cleared.
            if (participant.ParticipantID > 0)
            {
                //save everything else in the apps datastore
                participant.TeamId = App.CurrentUser.TeamId;
                // The team copied above is saved with the user, so the stored record and
                // App.CurrentUser.Participant carry the same team.
                LocalStorage.SetUser(participant);
                App.CurrentUser.Participant = participant;

                var page = await DependencyService.Get<CurrentUserService>().Initialize();
                Application.Current.MainPage = page;
            }

            IsBusy = false;
        }

        private Task Help()
        {
            Application.Current.MainPage = new WebViewPage("https://www.vendor.example/userguide", false);
            return Task.FromResult(true);
        }

        private Task CreateAccount()
        {
            // Strict less-than: with 49 of 50 participants the page opens, while at 50 of 50 an
            // alert shows the limit as (50).
            if (App.CurrentUser.Organization.CurrentNumberOfParticipants <
                App.CurrentUser.Organization.MaxNumberOfParticipants)
            {
                Application.Current.MainPage = new CreateAccountPage();
            }
            else
            {
                Alert.Show(LazyText.TxtMaxReached,
                    LazyText.TxtMaxNumberReached + " (" + App.CurrentUser.Organization.MaxNumberOfParticipants + ") " +
                    LazyText.TxtMaxHasBeen);
            }

            return Task.FromResult(true);
        }

        private Task ResetPassword()
        {
            Application.Current.MainPage = new ResetPasswordPage();
            return Task.FromResult(true);
        }

        private Task GoBack()
        {
            Application.Current.MainPage = new AppTypePage();
            return Task.FromResult(true);
        }

        private Task LinkedInLogin()
        {
            Application.Current.MainPage = new LinkedInLoginPage();
            return Task.FromResult(true);
        }

        #endregion
    }
}
