/*
 * Drives the dashboard. Init first settles stored pending payments, keeping only those the server
 * still refuses, and then loads the questionnaire list. Taps reach the handlers as questionnaire
 * or round IDs; each handler looks the item up in Questionnaires and navigates with a page-data
 * object, so the list must be loaded before any command runs. OnPurchase buys through the in-app
 * billing plugin, records the purchase with the server and reruns Init so the list shows the
 * result.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using DrameMex.Mobile.Models;
using DrameMex.Mobile.Models.Api;
using DrameMex.Mobile.Models.Navigation;
using DrameMex.Mobile.Utilities;
using DrameMex.Mobile.Views.Pages;
using Plugin.InAppBilling;
using Xamarin.Forms;

namespace DrameMex.Mobile.ViewModels
{
    /// <summary>
    /// The participant's questionnaires: purchased ones with their ongoing and finished rounds, and
    /// locked ones that can be bought.
    /// </summary>
    public class DashboardViewModel : ViewModelBase
    {
        #region Texts

        public string TxtNoQuestionnaires => Translate("There are no questionnaires available");
        public string TxtOngoing => Translate("Ongoing");
        public string TxtFinished => Translate("Finished");
        public string TxtDaysLeft => Translate("days left");
        public string TxtStartNewRound => Translate("Start new round");

        #endregion Texts

        #region Properties

        private List<QuestionnaireDto> _questionnaires = new List<QuestionnaireDto>();
        public List<QuestionnaireDto> Questionnaires
        {
            get => _questionnaires;
            set
            {
                SetProperty(ref _questionnaires, value);
                // ShowNoQuestionnaires is derived from this list, so its change is raised by hand
                // after the list changes.
                OnPropertyChanged(nameof(ShowNoQuestionnaires));
            }
        }

        /// <summary>
        /// True only once loading has ended with an empty list; while Init runs, IsBusy keeps it
        /// false even when the list is empty.
        /// </summary>
        public bool ShowNoQuestionnaires => !IsBusy && Questionnaires.Count == 0;

        #endregion Properties

        #region Commands

        /// <summary>
        /// Each read of these properties builds a new Command instance.
        /// </summary>
        public ICommand RoundTappedCommand => new Command<int>(OnRoundTapped);
        public ICommand NewRoundCommand => new Command<int>(OnNewRound);
        public ICommand PurchaseCommand => new Command<int>(OnPurchase);
        public ICommand FinishedRoundTappedCommand => new Command<int>(OnFinishedRoundTapped);

        #endregion Commands

        public DashboardViewModel()
        {
            Title = Translate("Dashboard");
        }

        /// <summary>
        /// Sends the payments still pending first, so questionnaires paid for show as purchased.
        /// </summary>
        public async Task Init()
        {
            IsBusy = true;
            var pending = LocalStorage.GetPendingPayments();
            var stillPending = new List<Payment>();
            foreach (var payment in pending)
            {
                // int.Parse throws on text that is not a number; OnPurchase stores the ID with
                // int.ToString, so entries it wrote parse back.
                if (!await ApiService.PurchaseQuestionnaire(int.Parse(payment.QuestionnaireId), App.CurrentUser.Participant))
                {
                    stillPending.Add(payment);
                }
            }
            // Storage is rewritten only when something was pending. For example, 3 pending with 1
            // accepted leaves 2 stored, while 0 pending writes nothing.
            if (pending.Count > 0)
            {
                LocalStorage.SetPaymentPending(stillPending);
            }

            var questionnaires = await ApiService.GetQuestionnairesAsync();
            // IsBusy goes false before the list is set, so the ShowNoQuestionnaires notification
            // raised by the setter already reads IsBusy as false.
            IsBusy = false;
            // A null reply from the service shows as an empty list.
            Questionnaires = questionnaires ?? new List<QuestionnaireDto>();
        }

        #region Rounds

        private async void OnRoundTapped(int questionnaireId)
        {
            // Both lookups throw when the ID is not in Questionnaires or the questionnaire has no
            // ongoing round, so this command must only be reachable for questionnaires that have
            // one.
            var questionnaire = Questionnaires.First(x => x.QuestionnaireID == questionnaireId);
            var round = questionnaire.QuestionnaireRoundData.First(x => x.IsOngoing);

            // The round's EndDate becomes LastSubmissionDate, and the questionnaire name becomes
            // Description, in the DTO the round page receives.
            await GotoPage<OnGoingRoundPage>(new QuestionnaireRoundDto
            {
                QuestionnaireRoundID = round.QuestionnaireRoundID,
                QuestionnaireID = questionnaireId,
                Description = questionnaire.QuestionnaireName,
                StartDate = round.StartDate,
                LastSubmissionDate = round.EndDate
            });
        }

        /// <summary>
        /// A questionnaire with an ongoing round gets no new one; its button is only dimmed.
        /// </summary>
        private async void OnNewRound(int questionnaireId)
        {
            var questionnaire = Questionnaires.First(x => x.QuestionnaireID == questionnaireId);
            if (questionnaire.IsOngoing)
                return;

            await GotoPage<StartQuestionnairePage>(new StartQuestionnairePageData
            {
                Id = questionnaireId,
                Name = questionnaire.QuestionnaireName
            });
        }

        private async void OnFinishedRoundTapped(int questionnaireRoundId)
        {
            // Finds the owning questionnaire by scanning every questionnaire's rounds; a round ID
            // found in none of them throws.
            var questionnaire = Questionnaires.First(x => x.QuestionnaireRoundData.Any(r => r.QuestionnaireRoundID == questionnaireRoundId));

            await GotoPage<ResultPage>(new ResultPageData
            {
                QuestionnaireName = questionnaire.QuestionnaireName,
                QuestionnaireRoundID = questionnaireRoundId
            });
        }

        #endregion Rounds

        #region Purchase

        /// <summary>
        /// Buys the questionnaire in the app store, then records the purchase on the server; a
        /// purchase the server did not take is kept as pending and sent again by Init.
        /// </summary>
        private async void OnPurchase(int questionnaireId)
        {
            // The billing connection is opened for each purchase and closed in the finally block,
            // which also runs after an early return or a caught error.
            var billing = CrossInAppBilling.Current;
            try
            {
                if (!await billing.ConnectAsync())
                {
                    Alert.Show(LazyText.TxtError, LazyText.TxtUnavail);
                    return;
                }

                // The store product ID is the questionnaire ID as text; questionnaire 42, for
                // example, is bought as product "42".
                var purchase = await billing.PurchaseAsync(questionnaireId.ToString(), ItemType.InAppPurchase);
                // A null result ends here with no alert, no server call and no reload; the finally
                // block still disconnects.
                if (purchase == null)
                    return;

                // The store has charged by this point, so a refused server call adds the purchase
                // to pending storage instead of dropping it.
                if (!await ApiService.PurchaseQuestionnaire(questionnaireId, App.CurrentUser.Participant))
                {
                    var pending = LocalStorage.GetPendingPayments();
                    pending.Add(new Payment { QuestionnaireId = questionnaireId.ToString() });
                    LocalStorage.SetPaymentPending(pending);
                }

                // Init reloads the list, and its first step already retries any payment just
                // stored as pending.
                await Init();
            }
            catch (InAppBillingPurchaseException ex)
            {
                Alert.Show(LazyText.TxtError, PurchaseErrorText(ex.PurchaseError));
            }
            finally
            {
                await billing.DisconnectAsync();
            }
        }

        /// <summary>
        /// Maps the plugin's error codes to texts; every code not listed, such as UserCancelled,
        /// falls to the not-allowed text.
        /// </summary>
        private string PurchaseErrorText(PurchaseError error)
        {
            switch (error)
            {
                case PurchaseError.AppStoreUnavailable:
                    return LazyText.TxtUnavail;
                case PurchaseError.BillingUnavailable:
                    return LazyText.TxtBillingType;
                case PurchaseError.PaymentInvalid:
                    return LazyText.TxtPaymentInvalid;
                default:
                    return LazyText.TxtPaymentNotAllowed;
            }
        }

        #endregion Purchase
    }
}
