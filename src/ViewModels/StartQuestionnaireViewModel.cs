/*
 * Prepares a new round of a questionnaire. The constructor sets default dates and reads the
 * questionnaire id and name from the Shell page data. The start command checks the dates, asks the
 * API to start the round and opens the ongoing-round page, and the preview command opens a preview
 * of the same questionnaire.
 */
using DrameMex.Mobile.Extensions;
using DrameMex.Mobile.Models.Api;
using DrameMex.Mobile.Models.Navigation;
using DrameMex.Mobile.Utilities;
using DrameMex.Mobile.Views.Pages;
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace DrameMex.Mobile.ViewModels
{
    public class StartQuestionnaireViewModel : ShellViewModelBase
    {
        private int _questionnaireId;
        private string _questionnaireNameSubTitle;
        private DateTime _lastSubmissionDate;
		private DateTime _startDate;

		public string TxtStartDate { get { return Translate("Start date"); } }
		public string TxtLastSubmissionDate { get { return Translate("Last submission date"); } }
		public string TxtPreview { get { return Translate("Preview Questionnaire"); } }
		public string TxtStart { get { return Translate("Start Questionnaire"); } }
		public string TxtInfo { get { return Translate("The Round will automatically finish at last submission date. Results will be presented based upon the received answers"); } }

        public ICommand PreviewCommand => new Command(OnPreview);
        public ICommand StartCommand => new Command(OnStart);

        public string QuestionnaireNameSubTitle
        {
            get => _questionnaireNameSubTitle;
            set
            {
                SetProperty(ref _questionnaireNameSubTitle, value);
            }
        }
        public DateTime LastSubmissionDate
        {
            get => _lastSubmissionDate;
            set
            {
                SetProperty(ref _lastSubmissionDate, value);
            }
        }

        public DateTime StartDate
        {
            get => _startDate;
            set
            {
                SetProperty(ref _startDate, value);
            }
        }

        public StartQuestionnaireViewModel() : base()
        {
            Title = Translate("Start new round");

            // Defaults the last submission date to the organization's DaysToClose days from now
            // when that is positive; with 0 or a negative value, 14 days are added instead.
            LastSubmissionDate = DateTime.Now.AddDays(App.CurrentUser.Organization.DaysToClose > 0 ? App.CurrentUser.Organization.DaysToClose : 14);

            StartDate = DateTime.Now;
            
            // Runs after the dates are set and needs Shell page data of type
            // StartQuestionnairePageData to be present.
            Initialize();
        }

        protected override void Initialize()
        {
            StartQuestionnairePageData data = Shell.Current.PageData<StartQuestionnairePageData>();
            _questionnaireId = data.Id;
            QuestionnaireNameSubTitle = data.Name;
            QuestionnaireName = data.Name;
        }

        private bool ValidateInputs()
        {
            // Rejects a start date later than the last submission date; equal dates pass.
            if (_startDate > LastSubmissionDate)
            {
                Alert.Show(LazyText.TxtValidationFail, LazyText.TxtStartDateMustBe);
                return false;
            }

            return true;
        }

        private async void OnStart(object obj)
        {
            if (!ValidateInputs())
            {
                return;
            }

            // The request's start date is the current time, and the subtitle is sent as the
            // description.
            var roundModel = new QuestionnaireRoundDto()
            {
                QuestionnaireID = _questionnaireId,
                StartDate = DateTime.Now,
                Description = QuestionnaireNameSubTitle,
                LastSubmissionDate = LastSubmissionDate,
            };

            QuestionnaireRoundDto round = await ApiService.StartQuestionnaireRound(roundModel);

            if (round is null)
            {
                Alert.Show(LazyText.TxtStartRoundFail, Translate(ApiService.LastApiError));
                return;
            }

            // Only the new round id is copied from the response, and the request model now
            // carrying it is what the ongoing page receives.
            roundModel.QuestionnaireRoundID = round.QuestionnaireRoundID;
            await this.GotoPage<OnGoingRoundPage>(roundModel);
        }

        /// <summary>
        /// Passes the id and name read in Initialize.
        /// </summary>
        private async void OnPreview(object obj)
        {
            await this.GotoPage<PreviewQuestionnairePage>(new PreviewQuestionnairePageData()
            {
                QuestionnaireId = _questionnaireId,
                QuestionnaireName = QuestionnaireName
            });
        }
    }
}
