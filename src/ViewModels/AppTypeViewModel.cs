/*
 * Backs the first screen, where the user chooses individual or commercial use. The individual path
 * loads an organization through the Guid.Empty lookup and raises its participant cap. It applies
 * the default private theme and logo, then opens login. The commercial path first reveals a code
 * field. The entered code is resolved to a team id; theme, logo, organization and possibly
 * translations are then loaded and the style is applied before login. An unknown code sets
 * ShowIncorrectCode instead.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using DrameMex.Mobile.Models;
using DrameMex.Mobile.Models.Api;
using DrameMex.Mobile.Services;
using DrameMex.Mobile.Utilities;
using DrameMex.Mobile.Views;
using DrameMex.Mobile.Views.Pages;
using Xamarin.Forms;

namespace DrameMex.Mobile.ViewModels
{
    
    public class AppTypeViewModel : ViewModelBase
    {
        #region Texts
        public string TxtCorporate => Translate("Commercial");
        public string TxtPrivate => Translate("Individual");
        public string TxtCode => Translate("Enter code");
        public string TxtIncorrectCode => Translate("Incorrect access code");
        public string TxtIntroText1 => Translate("We measure cultural transformation and enable organizational growth");
        public string TxtIntroText2 => Translate("We develop professionals through easy-to-use 360° feedback");
        #endregion Texts
        #region Commands
        public ICommand PrivateCommand => new Command(NavigatePrivate);
        public ICommand CorporateCommand => new Command(OnShowCode);
        public ICommand CodeEnteredCommand => new Command(OnCodeEntered);

        #endregion Commands
        #region Properties
        private string _introText;
        private string _accessCode;
        private bool _showCode;
        private bool _showIncorrectCode;
        private ApiService _apiService;
        private StyleService _styleService;
        private CurrentUserService _currentUserService;
        /// <summary>
        /// Filled once in the constructor. It is a plain List, so later changes would not reach the
        /// view.
        /// </summary>
        public List<IntroImageModel> IntroImages { get; set; }
        public string IntroText
        {
            get => _introText;
            set => SetProperty(ref _introText, value);
        }
        public string AccessCode
        {
            get => _accessCode;
            set => SetProperty(ref _accessCode, value);
        }
        public bool ShowCode
        {
            get => _showCode;
            set => SetProperty(ref _showCode, value);
        }
        public bool ShowIncorrectCode
        {
            get => _showIncorrectCode;
            set => SetProperty(ref _showIncorrectCode, value);
        }
        #endregion Properties

        public AppTypeViewModel()
        {
            _apiService = DependencyService.Get<ApiService>();
            _styleService = DependencyService.Get<StyleService>();
            _currentUserService = DependencyService.Get<CurrentUserService>();
            SetIntroImages();
        }

        #region Intro images

        private void SetIntroImages()
        {
            IntroImages = new List<IntroImageModel>();
            // Fifty passes of two items each give 100 entries alternating IntroImage2,
            // IntroImage1. The names come from whatever style Theme holds when the view model is
            // built.
            for (var i = 0; i < 50; i++)
            {
                IntroImages.Add(new IntroImageModel
                {
                    ImageName = Theme.IntroImage2
                });
                IntroImages.Add(new IntroImageModel
                {
                    ImageName = Theme.IntroImage1
                });
            }
        }
        #endregion Intro images

        #region OnCodeEntered
        private async void OnCodeEntered(object obj)
        {
            IsBusy = true;
            LocalStorage.GetUser();
            // AppType is set to Corporate before the code is checked, so it stays Corporate even
            // when the code turns out to be wrong.
            App.CurrentUser.AppType = AppType.Corporate;
            var result = await ApplyCorporateTheme();
            // A false result (no team found for the code) shows the incorrect-code flag and keeps
            // the user on this screen.
            ShowIncorrectCode = !result;
            if (!ShowIncorrectCode)
            {
                IsBusy = false;
                Application.Current.MainPage = new LogInPage();
            }
            // IsBusy is cleared on both outcomes. On success it was already cleared before the
            // page switch.
            IsBusy = false;
        }

        private async Task<bool> ApplyCorporateTheme()
        {
            var teamId = await _apiService.FindTeamId(AccessCode);
            // An unknown code returns false before anything on App.CurrentUser or the style is
            // changed.
            if (teamId == null)
                return false;
            var theme = await ApiService.GetColorTheme(teamId.Value);
            // TeamId is stored only after the code resolved. Later services such as theme reload
            // and account creation read it from App.CurrentUser.
            App.CurrentUser.TeamId = teamId;
            var logoArray = await _apiService.GetLogo(teamId.Value);
            if (logoArray.Length <= 0)
            {
                logoArray = _styleService.GetDefaultLogo();
            }
            App.CurrentUser.Organization = await _apiService.GetOrganizationAsync(teamId.Value);
            // Translations are fetched only when the organization names a language that differs
            // from the participant's. For example, organization 2 and participant 1 loads language
            // 2; a null organization language keeps the current texts.
            if (App.CurrentUser.Organization.LanguageId != null)
            {
                if(App.CurrentUser.Organization.LanguageId != App.CurrentUser.Participant.LanguageID)
                {
                    App.CurrentUser.Translations = await _apiService.GetTranslationsAsync((int)App.CurrentUser.Organization.LanguageId);
                }
            }
            // Saving comes before applying, the same order AppShellViewModel uses.
            _styleService.SaveStyle(theme, logoArray);
            _styleService.ApplyStyle();
            return true;
        }
        #endregion OnCodeEntered

        #region Corporate/private
        private void OnShowCode(object obj)
        {
            ShowCode = true;
        }

        private async void NavigatePrivate(object args)
        {
            IsBusy = true;
            App.CurrentUser.AppType = AppType.Private;
            // No team is resolved on this path. The organization comes from the Guid.Empty lookup,
            // and App.CurrentUser.TeamId is left untouched.
            var organization = await _apiService.GetOrganizationAsync(Guid.Empty);
            App.CurrentUser.Organization = organization;
            // The cap is overwritten with 99999 whatever the server returned.
            // CreateAccountViewModel later increments the participant count on this same
            // organization object.
            App.CurrentUser.Organization.MaxNumberOfParticipants = 99999;
            var theme = await _styleService.GetDefaultColorTheme(AppType.Private);
            var logoArray = _styleService.GetDefaultLogo();
            _styleService.SaveStyle(theme, logoArray);
            _styleService.ApplyStyle();
            IsBusy = false;

            Application.Current.MainPage = new LogInPage();

        }
        #endregion Corporate/private
    }
}
