/*
 * Backs the sign-up form. Its fields are plain properties that the view writes and OnCreateAccount
 * reads. Creation runs the validators in a fixed order: password, email, first name, last name,
 * terms. Each failing validator posts one ErrorMessage and ends the attempt. A ParticipantDto is
 * then built and created through the API, and the returned credentials are used to log in. The
 * user is stored locally and placed on App.CurrentUser, and CurrentUserService picks the next
 * page. The legal-terms and back commands replace MainPage outright.
 */
using System;
using System.Windows.Input;
using DrameMex.Mobile.Extensions;
using DrameMex.Mobile.Models.Api;
using DrameMex.Mobile.Models.Messages;
using DrameMex.Mobile.Services;
using DrameMex.Mobile.Utilities;
using DrameMex.Mobile.Views;
using DrameMex.Mobile.Views.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace DrameMex.Mobile.ViewModels
{
    public class CreateAccountViewModel : ViewModelBase
    {
        public CreateAccountViewModel(Page page)
        {
            _page = page;
        }
        #region Properties
        private Page _page;
        #region Texts
        public string TxtCreateAccount => Translate("Create account");
        public string TxtFirstName => Translate("First name");
        public string TxtLastName => Translate("Last name");
        public string TxtEmail => Translate("Mail");
        public string TxtPassword => Translate("Password");
        public string TxtConfirmPassword => Translate("Confirm password");
        public string TxtLegalConf => Translate("Please read and agree to these");
        public string TxtLegalTerms => Translate("Legal terms");
        public string TxtNameRequired => Translate("Name required");
        public string TxtFirstNameRequired => Translate("First name is required");
        public string TxtLastNameRequired => Translate("Last name is required");
        public string TxtPasswordsDiffer => Translate("Passwords are not the same");
        public string TxtEmailIncorrect => Translate("Mail address is incorrect");
        public string TxtOk => Translate("OK");
        public string TxtTermsNotAccepted => Translate("You have not accepted the agreement terms");
        public string TxtIAccept => Translate("I accept");
        public string TxtCreate => Translate("Create");
        #endregion Texts
        #region Bindings
        /// <summary>
        /// These auto-properties raise no change notification. Values written from code would not
        /// appear in the view, but values the view writes are read normally.
        /// </summary>
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string Password { get; set; }
        public string ConfirmPassword { get; set; }
        public bool HasAccepted { get; set; }
        #endregion Bindings
        #endregion properties

        #region Commands
        public ICommand CreateAccountCommand => new Command(OnCreateAccount);
        public ICommand NavigateBackCommand => new Command(OnNavigateBack);
        public ICommand ShowLegalTermsCommand => new Command(OnShowLegalTerms);
        #endregion Commands
        #region Command logic
        private void OnShowLegalTerms(object obj)
        {
            // The form is replaced as MainPage rather than covered by a pushed page.
            Application.Current.MainPage =new WebViewPage("https://www.brightpath.example/termsofuse", false);
        }

        private void OnNavigateBack(object obj)
        {
            Application.Current.MainPage = new LogInPage();
        }
        private async void OnCreateAccount(object obj)
        {
            // Because of this order, a form with everything empty reports only the password
            // problem first.
            if (!ValidatePassword())
                return;
            if (!ValidateEmail())
                return;
            if (!ValidateFirstName())
                return;
            if (!ValidateLastName())
                return;
            if(!ValidateAccepted())
                return;
            
            // Language and organization come from App.CurrentUser rather than from the form.
            var participant = new ParticipantDto
            {
                Email = Email,
                Password = Password,
                LanguageID = App.CurrentUser.EffectiveLanguage,
                OrganisationID = App.CurrentUser.EffectiveOrganization,
                FirstName = FirstName,
                LastName = LastName
            };
            var result = await ApiService.AddParticipant(participant);
            // A null result means creation failed, and ApiService.LastApiError supplies the
            // message shown.
            if(result== null)
            {
                MessagingCenter.Send(new ErrorMessage
                {
                    Title = LazyText.TxtCommonError,
                    Message = ApiService.LastApiError
                }, string.Empty);
                return;
            }
            
            // Login uses the email and password from the returned participant, not the form
            // fields.
            var user = await ApiService.LoginAsync(result.Email, result.Password);

            if (user == null)
            {
                MessagingCenter.Send(new ErrorMessage
                {
                    Title = ApiService.LastApiError ?? LazyText.TxtCommonError
                }, string.Empty);
                return;
            }

            // The team chosen on the app-type screen is copied onto the user before it is stored
            // locally.
            user.TeamId = App.CurrentUser.TeamId;
            LocalStorage.SetUser(user);

            App.CurrentUser.Participant = user;
            // The count is raised locally so the organization object matches the new total without
            // fetching it again.
            App.CurrentUser.Organization.CurrentNumberOfParticipants++;
            var currentUserService = DependencyService.Get<CurrentUserService>();
            var page = await currentUserService.Initialize();
            Application.Current.MainPage = page;
        }

        #region Validation
        
        private bool ValidateFirstName()
        {
            // IsNullOrEmpty lets a name made only of spaces pass, whereas the rater form uses
            // IsNullOrWhiteSpace.
            if (string.IsNullOrEmpty(FirstName))
            {
                MessagingCenter.Send(new ErrorMessage
                {
                    Title = TxtNameRequired,
                    Message = TxtFirstNameRequired
                }, string.Empty);
                return false; 
            }
            return true;
        }

        private bool ValidateLastName()
        {
            if (string.IsNullOrEmpty(LastName))
            {
                MessagingCenter.Send(new ErrorMessage
                {
                    Title = TxtNameRequired,
                    Message = TxtLastNameRequired
                }, string.Empty);
                return false;
            }
            return true;
        }
        private bool ValidatePassword()
        {
            // Any failure of IsValidPasswordCombination shows the passwords-differ message,
            // whichever rule that method applied.
            if (!Password.IsValidPasswordCombination(ConfirmPassword))
            {
                MessagingCenter.Send(new ErrorMessage
                {
                    Title = TxtPassword,
                    Message = TxtPasswordsDiffer
                }, string.Empty);
                return false;
            }
            return true;
        }

        private bool ValidateEmail()
        {
            if (!Email.IsValidEmailAddress())
            {
                MessagingCenter.Send(new ErrorMessage
                {
                    Title = TxtEmail,
                    Message = TxtEmailIncorrect
                }, string.Empty);
                return false;
            }
            return true;
        }

        private bool ValidateAccepted()
        {
            // The message is posted only when the terms are not accepted. HasAccepted itself is
            // the result in both cases.
            if (!HasAccepted)
            {
                MessagingCenter.Send(new ErrorMessage
                {
                    Title = TxtLegalTerms,
                    Message = TxtTermsNotAccepted
                }, string.Empty);
            }
            return HasAccepted;
        }
        #endregion Validation
        #endregion Command logic
    }
}
