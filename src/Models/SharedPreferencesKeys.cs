/*
 * Collects constant key names for stored preferences and saved labels, plus an API key string and
 * the default language id.
 */
namespace DrameMex.Mobile.Models
{
    public class SharedPreferencesKeys
    {
        public const string PendingPaymentKey = "PendingPaymentKey";
        public const string SavedUserKey = "SavedUserKey";
        public const string DefaultSplashColor = "DefaultSpashColor";
        public const string LoginViewModelLabels = "LoginViewModelLabels";
        public const string CreateAccountViewModelLabels = "CreateAccountViewModelLabels";
        public const string EditProfileViewModelLabels = "EditProfileViewModelLabels";
        public const string IntroductionViewModelLabels = "IntroductionViewModelLabels";
        public const string BaseViewModelLabels = "BaseViewModelLabels";
        public const string LinkedInAccessTokenData = "LinkedInAccessToken";
        /// <summary>
        /// ServiceBase appends this value to the route, and to the email for participant requests,
        /// before hashing the pre-auth header. Changing it therefore changes every pre-auth hash.
        /// </summary>
        public const string ApiKey = "YOUR_API_KEY";
        public const string IsIntroduced = "IsIntroduced";
        public const string HasBeenLoggedOutAndNotified = "HasBeenLoggedOutAndNotified";
        public const string AvailableLanguages = "AvailableLanugages";
        /// <summary>
        /// Used by CurrentUser.EffectiveLanguage as the last fallback when neither the participant
        /// nor the organization gives a language.
        /// </summary>
        public const int DefaultLanguageId = 1;
    }
}
