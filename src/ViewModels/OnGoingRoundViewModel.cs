/*
 * Drives the summary page of a running questionnaire round. When the page is entered, it loads the
 * round from the API, fills the date strings and the five response tallies, and raises change
 * notices so bindings refresh. The stored page data and the loaded round are shared state that the
 * command handlers read, so the handlers assume a successful page entry has already happened. Most
 * handlers navigate to another page with a data object built from that state. The others call the
 * API to send reminders or finish the round, or rebuild the app shell.
 */
using DrameMex.Mobile.Models;
using DrameMex.Mobile.Models.Api;
using DrameMex.Mobile.Models.Navigation;
using DrameMex.Mobile.Utilities;
using DrameMex.Mobile.Views;
using DrameMex.Mobile.Views.Pages;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace DrameMex.Mobile.ViewModels
{
    public class OnGoingRoundViewModel : ShellViewModelBase
    {
        /// <summary>
        /// Both dates are short-date strings in the device's current culture, set only after the
        /// round has loaded.
        /// </summary>
        private string _firstDate;
        private string _lastDate;
        /// <summary>
        /// Navigation payload from page entry, holding the questionnaire id, round id and
        /// description that the handlers forward to other pages.
        /// </summary>
        private QuestionnaireRoundDto _pageData;
        private Page _page;
        public OnGoingRoundDto OnGoingRound { get; set; }
        /// <summary>
        /// Each tally is created once here, and its Title, Count and Total are overwritten in
        /// InitializeRoundTotals, so bound views keep the same object across reloads.
        /// </summary>
        public RoundTotalModel Totals { get; set; } = new RoundTotalModel();
        public RoundTotalModel Customers { get; set; } = new RoundTotalModel();
        public RoundTotalModel Managers { get; set; } = new RoundTotalModel();
        public RoundTotalModel Colleagues { get; set; } = new RoundTotalModel();
        public RoundTotalModel Subordinates { get; set; } = new RoundTotalModel();

        public string TxtOnGoing => Translate("Ongoing round");
        public string TxtAddRater => Translate("Add rater");
        public string TxtManageRaters => Translate("Manage raters");
        public string TxtSendReminders => Translate("Send reminders");
        public string TxtResultsOverview => Translate("Results overview");
        public string TxtRateYourself => Translate("Rate yourself");
        public string TxtFinishRound => Translate("Finish round");
        public string TxtDashboard => Translate("Dashboard");

        public string FirstDate
        {
            get => _firstDate;
            set => SetProperty(ref _firstDate, value);
        }

        public string LastDate
        {
            get => _lastDate;
            set => SetProperty(ref _lastDate, value);
        }

        /// <summary>
        /// False until a round has loaded, since OnGoingRound starts null.
        /// </summary>
        public bool HasSelfRated => OnGoingRound?.HasSelfRated ?? false;

        public ICommand AddRaterCommand => new Command(OnAddRater);
        public ICommand ManageRatersCommand => new Command(OnManageRaters);
        public ICommand SendReminderCommand => new Command(OnSendReminder);
        public ICommand ResultsOverviewCommand => new Command(OnResultsOverview);
        public ICommand RateYourselfCommand => new Command(OnRateYourself);
        public ICommand FinishRoundCommand => new Command(OnFinishRound);
        public ICommand GotoDashboardCommand => new Command(OnGotoDashboard);
        public OnGoingRoundViewModel(Page page)
        {
            Title = Translate("Round summary");
            _page = page;
        }

        protected override async void OnPageEntered(object pageData)
        {
            // Without page data there is no round id to fetch, so the page stays empty.
            if (pageData == null) { return; }

            _pageData = (QuestionnaireRoundDto)pageData;
            OnGoingRound = await ApiService.GetOnGoingRoundData(_pageData.QuestionnaireRoundID);

            // A null result means the fetch failed, so the API's last error is shown and the
            // earlier state is left as it was.
            if (OnGoingRound == null)
            {
                Alert.Show(null, ApiService.LastApiError);
                return;
            }

            QuestionnaireName = _pageData.Description;

            FirstDate = OnGoingRound.StartDate.ToShortDateString();
            LastDate = OnGoingRound.LastSubmissionDate.ToShortDateString();
            // The round id and questionnaire details are copied onto the loaded round because the
            // reminder, add-rater and finish handlers read the round id from OnGoingRound rather
            // than from the page data.
            OnGoingRound.QuestionnaireName = _pageData.Description;
            OnGoingRound.QuestionnaireId = _pageData.QuestionnaireID;
            OnGoingRound.QuestionnaireRoundId = _pageData.QuestionnaireRoundID;
            InitializeRoundTotals(OnGoingRound);
            // OnGoingRound is a plain auto-property and HasSelfRated is derived from it, so both
            // need an explicit change notice after the reload.
            OnPropertyChanged(nameof(OnGoingRound));
            OnPropertyChanged(nameof(HasSelfRated));
        }

        /// <summary>
        /// Maps the round's counts onto the five tallies, with Count as completed responses and
        /// Total as raters. For example, 3 of 5 managers completed gives Managers a Count of 3 and
        /// a Total of 5, while Totals takes the round-wide figures.
        /// </summary>
        private void InitializeRoundTotals(OnGoingRoundDto round)
        {
            Totals.Title = Translate("Total responses");
            Totals.Count = round.NumberOfCompleted;
            Totals.Total = round.NumberOfRaters;

            Customers.Title = Translate("Customers");
            Customers.Count = round.NumberOfCompletedCustomers;
            Customers.Total = round.NumberOfCustomers;

            Managers.Title = Translate("Managers");
            Managers.Count = round.NumberOfCompletedManagers;
            Managers.Total = round.NumberOfManagers;

            Colleagues.Title = Translate("Colleagues");
            Colleagues.Count = round.NumberOfCompletedColleagues;
            Colleagues.Total = round.NumberOfColleagues;

            Subordinates.Title = Translate("Subordinates");
            Subordinates.Count = round.NumberOfCompletedSubordinates;
            Subordinates.Total = round.NumberOfSubordinates;
        }

        private async void OnManageRaters(object obj)
        {
            // Passes the rater list loaded with the round, so the manage page starts from this
            // page's last fetch.
            var data = new ManageRatesPageData 
            { 
                OnGoingPageData = _pageData,
                Raters = OnGoingRound.Raters
            };

            await GotoPage<ManageRatersPage>(data);
        }

        private async void OnSendReminder(object obj)
        {
            // Success shows a brief toast, and failure shows an alert with no detail text.
            if(await ApiService.SendReminders(OnGoingRound.QuestionnaireRoundId))
            {
                Toast.Show(LazyText.TxtReminderSent);
            }
            else
            {
                Alert.Show(LazyText.TxtSendReminderFailed, null);
            }
        }

        private async void OnAddRater(object obj)
        {
            // A new rater starts with the current user's language and participant, and Colleague
            // as its initial type; the edit page can change these.
            var data = new RaterPageData
            {
                OnGoingPageData = _pageData,
                Rater = new RaterDto
                {
                    LanguageID = App.CurrentUser.EffectiveLanguage,
                    ParticipantID = App.CurrentUser.Participant.ParticipantID,
                    QuestionnaireRoundID = OnGoingRound.QuestionnaireRoundId,
                    RaterTypeID = (int)RaterTypes.Colleague
                }
            };

            await GotoPage<AddOrUpdateRaterPage>(data);          
        }

        private async void OnResultsOverview(object obj)
        {
            await GotoPage<ResultPage>(new ResultPageData
            {
                QuestionnaireName = QuestionnaireName,
                QuestionnaireRoundID = _pageData.QuestionnaireRoundID
            });
        }

        private async void OnRateYourself(object obj)
        {
            // Self-rating passes no rater id and uses the current user both as the participant, by
            // full name, and as the rater, by first name.
            await GotoPage<RatePage>(new RatingPageData
            {                
                OnGoingPageData = _pageData,
                RaterId = null,
                ParticipantName = $"{App.CurrentUser.Participant.FirstName} {App.CurrentUser.Participant.LastName}",
                ParticipantId = App.CurrentUser.Participant.ParticipantID,
                RaterName = App.CurrentUser.Participant.FirstName,
                QuestionnaireId = _pageData.QuestionnaireID,               
                QuestionnaireRoundId = _pageData.QuestionnaireRoundID,
                LanguageId = App.CurrentUser.EffectiveLanguage
            });
        }

        /// <summary>
        /// Command entry point; the work lives in the Task-returning overload so the
        /// confirm-and-finish steps can be awaited.
        /// </summary>
        private async void OnFinishRound(object obj)
        {
            await OnFinishRound();
        }

        private async Task OnFinishRound()
        {
            // Nothing is sent unless the user confirms, and a failure is shown on this page.
            if (await Alert.ShowQuestion(LazyText.TxtEndRound))
            {
                if (!await ApiService.FinishRound(OnGoingRound.QuestionnaireRoundId))
                {
                    Alert.Show(LazyText.TxtFailed, ApiService.LastApiError);
                    return;
                }
                // Replacing the main page with a new shell drops this page and its navigation
                // stack, returning the user to the start of the app.
                Application.Current.MainPage = new AppShell();
            }
        }

        private void OnGotoDashboard(object obj)
        {
            // Same reset as after finishing a round, but with no API call.
            Application.Current.MainPage = new AppShell();
        }
    }
}
