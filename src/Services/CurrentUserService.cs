/*
 * Builds the signed-in user's session state on App.CurrentUser: participant, organization, team
 * id, colour theme, logo and translations, fetched through ApiService. Initialize validates any
 * locally stored user with the server and returns AppShell for a valid user, or AppTypePage when
 * there is none, it has expired, or anything throws. InitializeRater applies a rated participant's
 * team branding without making them the current participant. Every path that replaces
 * App.CurrentUser.Translations calls LazyText.RegisterTranslations after the new list is assigned.
 */
using DrameMex.Mobile.Models;
using DrameMex.Mobile.Models.Api;
using DrameMex.Mobile.Utilities;
using DrameMex.Mobile.ViewModels.Base;
using DrameMex.Mobile.Views;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace DrameMex.Mobile.Services
{
    public class CurrentUserService
    {
        private StyleService _styleService;
        private ApiService _apiService;
        private LazyText _lazyText;

        /// <summary>
        /// Dependencies are resolved once from DependencyService when the service is created, so
        /// they must be registered before then.
        /// </summary>
        public CurrentUserService()
        {
            _apiService = DependencyService.Get<ApiService>();
            _styleService = DependencyService.Get<StyleService>();
            _lazyText = DependencyService.Get<LazyText>();
        }

        public async Task ReloadLanguage()
        {
            // The participant's LanguageID is used as is, with no fallback when it is zero.
            App.CurrentUser.Translations = await _apiService.GetTranslationsAsync(App.CurrentUser.Participant.LanguageID);
            _lazyText.RegisterTranslations();
        }

        public async Task InitializeRater(int participantId)
        {
            // The user is dereferenced without a null check, so a missing participant throws here.
            var user = await _apiService.GetParticipant(participantId);


            // A participant without a team leaves App.CurrentUser unchanged.
            if (user.TeamId != null)
            {
                var theme = await _apiService.GetColorTheme(user.TeamId.Value);
                var logo = await _apiService.GetLogo(user.TeamId.Value);
                var org = await _apiService.GetOrganizationAsync(user.TeamId.Value);
                if (theme == null)
                {
                    theme = await _styleService.GetDefaultColorTheme(AppType.Corporate);
                }

                // GetLogo throws on a failed status, so an empty array here means the request
                // succeeded with no content.
                if (logo.Length == 0)
                {
                    logo = _styleService.GetDefaultLogo();
                }

                // Precedence is the user's language, then the organization's, then the stored
                // default; for example, user 0 and organization 3 give 3, and user 0 with no
                // organization language gives the default.
                var languageId = user.LanguageID > 0 ? user.LanguageID : org.LanguageId.HasValue ? org.LanguageId.Value : SharedPreferencesKeys.DefaultLanguageId;

                App.CurrentUser.TeamId = user.TeamId;
                App.CurrentUser.StyleTheme = new StyleTheme(theme);
                App.CurrentUser.Organization = org;
                // The factory opens a new MemoryStream over the same bytes on each call, so the
                // image can be read more than once.
                App.CurrentUser.StyleTheme.Logo = ImageSource.FromStream(() => new MemoryStream(logo));
                App.CurrentUser.Translations = await _apiService.GetTranslationsAsync(languageId);
                _lazyText.RegisterTranslations();
            }
        }

        public async Task<Page> Initialize()
        {
            try
            {
                var user = LocalStorage.GetUser();

                App.CurrentUser.AvailableLanguages = new List<int>() { (int)Language.English, (int)Language.Swedish };

                if (user != null)
                {
                    // The stored token and email are checked with the server; an expired login is
                    // cleared from local storage and treated as no user.
                    var loggedin = await _apiService.IsLoggedIn(user.AuthToken, user.Email);
                    if (!loggedin)
                    {
                        Alert.Show("Your login has expired. Please login again");
                        LocalStorage.SetUser(null);
                        user = null;
                    }
                }

                if (user == null)
                {
                    var defaultTheme = await _apiService.GetDefaultColorTheme(AppType.Private);
                    App.CurrentUser.StyleTheme = new StyleTheme(defaultTheme);
                    App.CurrentUser.Translations = await _apiService.GetTranslationsAsync(SharedPreferencesKeys.DefaultLanguageId);
                    _lazyText.RegisterTranslations();
                    return new AppTypePage();
                }
                // Participant is assigned before any team lookups, because ApiService calls made
                // after this read App.CurrentUser.Participant.
                App.CurrentUser.Participant = user;

                if (user.TeamId != null)
                {
                    var theme = await _apiService.GetColorTheme(user.TeamId.Value);
                    var logo = await _apiService.GetLogo(user.TeamId.Value);
                    var org = await _apiService.GetOrganizationAsync(user.TeamId.Value);
                    if (theme == null)
                    {
                        theme = await _styleService.GetDefaultColorTheme(AppType.Corporate);
                    }

                    if (logo.Length == 0)
                    {
                        logo = _styleService.GetDefaultLogo();
                    }

                    var languageId = user.LanguageID > 0 ? user.LanguageID : org.LanguageId.HasValue ? org.LanguageId.Value : SharedPreferencesKeys.DefaultLanguageId;

                    App.CurrentUser.TeamId = user.TeamId;
                    App.CurrentUser.StyleTheme = new StyleTheme(theme);
                    App.CurrentUser.Organization = org;
                    App.CurrentUser.StyleTheme.Logo = ImageSource.FromStream(() => new MemoryStream(logo));
                    App.CurrentUser.Translations = await _apiService.GetTranslationsAsync(languageId);
                    _lazyText.RegisterTranslations();
                }
                else
                {
                    // A user without a team gets the private default theme, and their language
                    // falls back to the default when LanguageID is not positive.
                    App.CurrentUser.StyleTheme = new StyleTheme(await _apiService.GetDefaultColorTheme(AppType.Private));
                    App.CurrentUser.Translations = await _apiService.GetTranslationsAsync(user.LanguageID > 0 ? user.LanguageID : SharedPreferencesKeys.DefaultLanguageId);
                    _lazyText.RegisterTranslations();

                    //Private user
                    //Use the default organization
                    var org = await _apiService.GetOrganizationAsync(Guid.Empty);
                    App.CurrentUser.Organization = org;
                    // Guid.Empty from the default organization means it has no team, so TeamId is
                    // cleared and the default logo is used.
                    if (org.TeamId != Guid.Empty)
                    {
                        App.CurrentUser.TeamId = org.TeamId;

                        var logo = await _apiService.GetLogo(org.TeamId);
                        if (logo.Length == 0)
                        {
                            logo = _styleService.GetDefaultLogo();
                        }
                        if (logo != null)
                        {
                            App.CurrentUser.StyleTheme.Logo = ImageSource.FromStream(() => new MemoryStream(logo));
                        }
                    }
                    else
                    {
                        App.CurrentUser.TeamId = null;
                        App.CurrentUser.StyleTheme.Logo = ImageSource.FromStream(() => new MemoryStream(_styleService.GetDefaultLogo()));
                    }
                }

                return new AppShell();
            }
            catch (Exception ex)
            {
                // The innermost exception's message is shown, and control falls through to return
                // AppTypePage.
                Alert.Show(ex.GetBaseException().Message);
            }
            return new AppTypePage();
        }
    }
}
