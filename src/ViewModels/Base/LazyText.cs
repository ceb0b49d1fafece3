/*
 * Holds translated UI strings. Each Txt property passes its English text to
 * LanguageService.Translate on every read, with no caching, and RegisterTranslations reads them
 * all by reflection so that each text passes through the service once up front.
 */
using DrameMex.Mobile.Services;
using DrameMex.Mobile.Utilities;
using System.Linq;

namespace DrameMex.Mobile.ViewModels.Base
{
    //Important! Naming each proprty starting with Txt, will result in automatic inclusion in Translate service calls
    public class LazyText
    {
        /// <summary>
        /// Protected so that derived text classes can translate their own strings. The constructor
        /// does not check it, so a null service fails on the first property read.
        /// </summary>
        protected readonly LanguageService LangService;

        public LazyText(LanguageService langService)
        {
            LangService = langService;
        }

        /// <summary>
        /// Private, so subclasses call LangService directly.
        /// </summary>
        private string Translate(string s)
        {
            return LangService.Translate(s);
        }

        /// <summary>
        /// Recomputed on each read, so the result is whatever the service returns at that moment.
        /// </summary>
        public string TxtError => Translate("Error");
        public string TxtCouldNotFetch => Translate("Could not fetch contact");
        public string TxtEnterName => Translate("Please enter a name of the rater");
        public string TxtIncorrectEmail => Translate("Incorrect email address");
        public string TxtCantAddYourself => Translate("You cant add yourself as a rater");
        public string TxtCommonError => Translate("Oops. Something went wrong");
        public string TxtUnavail => Translate("App Store is unavailable right now");
        public string TxtBillingType => Translate("The billing type is currently not available");
        public string TxtPaymentInvalid => Translate("The payment was invalid");
        public string TxtSaveSuccess => Translate("Saved successfully");
        public string TxtPaymentNotAllowed => Translate("The payment was not allowed");
        public string TxtMaxReached => Translate("Maximum reached");
        /// <summary>
        /// This text and TxtMaxHasBeen are separate keys, so each fragment is translated on its
        /// own.
        /// </summary>
        public string TxtMaxNumberReached => Translate("The maximum number of participants");
        public string TxtMaxHasBeen => Translate("has been reached");
        public string TxtLoginFailed => Translate("Login failed");
        public string TxtIncorrectUserName => Translate("Incorrect username or password");
        public string TxtReminderSent => Translate("Reminder sent");
        public string TxtSendReminderFailed => Translate("Send reminder failed");
        public string TxtEndRound => Translate("Are you sure you want to end this round now?");
        public string TxtFailed => Translate("Failed");
        public string TxtCouldNotGetData => Translate("Could not get round data");
        public string TxtFinalizeFail => Translate("Finalizing answers failed");
        public string TxtNotComplete => Translate("Not complete");
        public string TxtAllMustHaveScore => Translate("All pages (except texts) must have a score");
        public string TxtPwdResetFailed => Translate("We could not reset your password at this moment, please try again later");
        public string TxtNoResultsAvail => Translate("There are no results available for this round");
        public string TxtValidationFail => Translate("Validation failed");
        public string TxtStartDateMustBe => Translate("Start date must be later then the last submission date");
        public string TxtStartRoundFail => Translate("Start round failed");
        public string TxtResetPasswordSent => Translate("Reset password email sent");

        /// <summary>
        /// GetType() gives the runtime type, so public Txt properties declared in derived classes
        /// are read as well.
        /// </summary>
        public void RegisterTranslations()
        {
            // Do runs its loop at once rather than lazily, so every getter fires inside this call;
            // the returned sequence is discarded.
            GetType()
                .GetProperties()
                .Where(x => x.Name.StartsWith("Txt"))
                .Do(p =>
                {
                    // the property access gets added to translations
                    p.GetValue(this);
                });
        }
    }
}
