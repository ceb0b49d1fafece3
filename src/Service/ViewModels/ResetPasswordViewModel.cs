/*
 * Drives the password-reset screen. The bound Email is checked for format; if it passes, the API
 * is asked to send a reset. On success a toast is shown and the login page replaces the main page.
 * Failures are posted through MessagingCenter as an ErrorMessage with an empty message name, and
 * any subscriber to that message displays them. The back command returns to login without calling
 * the API.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using DrameMex.Mobile.Extensions;
using DrameMex.Mobile.Models.Api;
using DrameMex.Mobile.Models.Messages;
using DrameMex.Mobile.Services;
using DrameMex.Mobile.Utilities;
using DrameMex.Mobile.ViewModels;
using DrameMex.Mobile.Views;
using DrameMex.Mobile.Views.Pages;
using Xamarin.Forms;


namespace DrameMex.Mobile.Service.ViewModels
{
    public class ResetPasswordViewModel : ViewModelBase
    {
        #region Texts

        public string TxtResetPassword => Translate("Reset Password");
        public string TxtCommonLoading => Translate("Loading...");
        public string TxtEmail => Translate("Email");
        public string TxtResetPasswordInformation => Translate("Enter your registered email adress below to retrieve a new password");
        #endregion Texts
        #region Commands

        public ICommand ResetPasswordCommand { get; set; }
        public ICommand BackTappedCommand { get; set; }
        public string TxtEmailIncorrect => Translate("Mail address is incorrect");
        #endregion Commands
        #region Properties

        private string _email;
        private ApiService _apiService;
        #endregion Properties

        public ResetPasswordViewModel()
        {
            // The command wraps an async lambda, so the tap returns to the UI at once while the
            // reset request runs on.
            ResetPasswordCommand = new Command(async () => await OnResetPassword());
            BackTappedCommand = new Command(() => OnBackTapped());
            _apiService = DependencyService.Get<ApiService>();
        }
        /// <summary>
        /// Init has an empty body, so the commands need no call to it before they work.
        /// </summary>
        public void Init()
        {

        }

        #region Properties

        public string Email
        {
            get => _email;
            set => SetProperty(ref _email, value);
        }


        #endregion Properties

        #region Reset Password
        private async Task OnResetPassword()
        {
            // An Email that fails IsValidEmailAddress returns before IsBusy is set, so rejected
            // input never shows the busy state.
            if (!Email.IsValidEmailAddress())
            {
                MessagingCenter.Send(new ErrorMessage()
                {
                    Title = TxtEmail,
                    Message = LazyText.TxtIncorrectEmail
                }, string.Empty);
                return;
            }
            IsBusy = true;
            // A false result means the request failed, and the reason is read from
            // ApiService.LastApiError in the else branch.
            var result = await ApiService.ResetPassword(Email);
            if (result)
            {
                Utilities.Toast.Show(LazyText.TxtResetPasswordSent);
                // Assigning MainPage replaces the whole page stack, so there is nothing to
                // navigate back to from the login page.
                Application.Current.MainPage = new LogInPage();
            }
            else
            {
                MessagingCenter.Send(new ErrorMessage()
                {
                    Message = ApiService.LastApiError
                }, string.Empty);
            }

            // Reached after both the success and failure branches, so the busy state is cleared
            // either way.
            IsBusy = false;
        }
        #endregion Reset Password


        private void OnBackTapped()
        {
            Application.Current.MainPage = new LogInPage();
        }
    }
}
