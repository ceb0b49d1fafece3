/*
 * Drives the step-by-step rating of one questionnaire round. On page entry it loads the round and
 * builds one RateStatementViewModel per statement across all categories. StatementContext then
 * shows those statements one at a time. The Next and Previous commands move _currentIndex, swap
 * the shown statement, and update the progress and the Next/Finish label. On the last step, Next
 * checks that every statement has a selection and sends all answers in one call, first creating a
 * self-rater record when no rater id was passed in, and then navigates away.
 */
using DrameMex.Mobile.Constants;
using DrameMex.Mobile.Extensions;
using DrameMex.Mobile.Models;
using DrameMex.Mobile.Models.Api;
using DrameMex.Mobile.Models.Navigation;
using DrameMex.Mobile.Utilities;
using DrameMex.Mobile.Views;
using DrameMex.Mobile.Views.Pages;
using MvvmHelpers;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace DrameMex.Mobile.ViewModels
{
    public class RateViewModel : ShellViewModelBase
    {

        /// <summary>
        /// Position of the shown statement in _statementContexts. It starts at 0 and only the two
        /// step commands change it, and they keep it between 0 and the last index.
        /// </summary>
        private int _currentIndex = 0;
        private RatingPageData _raterData;
        private double _progressPercent;
        /// <summary>
        /// Set before the answers are sent, so further taps on Finish while the send runs do not
        /// send them again. Nothing resets it.
        /// </summary>
        private bool _isFinished;
        /// <summary>
        /// Filled once in Initialize in category order, then statement order inside each category.
        /// This order is both the order of the steps and the order of the sent answers.
        /// </summary>
        private List<RateStatementViewModel> _statementContexts = new List<RateStatementViewModel>();

        #region Helper Properties

        public List<Color> CategoryColors { get; set; }
        public RateStatementViewModel StatementContext { get; set; }
        public List<RaterRoundDto> RaterRoundCategories { get; set; } = new List<RaterRoundDto>();
        public ObservableCollection<CategoryModel> Categories { get; set; } = new ObservableCollection<CategoryModel>();

        public RateViewModel() : base()
        {
            Title = Translate("Rate");
            // A placeholder so bindings have a context before Initialize replaces it with the
            // first loaded statement.
            StatementContext = new RateStatementViewModel(this);
        }

        /// <summary>
        /// Read again when a step raises a change for it, so the label flips to Finish on the step
        /// that reaches the last statement and back to Next on the step that leaves it.
        /// </summary>
        public string TxtNextOrFinish => IsLastStep ? Translate("Finish") : Translate("Next");
        public string TxtPrevious { get { return Translate("Previous"); } }
        /// <summary>
        /// Holds a fraction from 0 to 1 set by SetProgress, not a value out of 100.
        /// </summary>
        public double ProgressPercent
        {
            get => _progressPercent;
            set
            {
                SetProperty(ref _progressPercent, value);
            }
        }

        public ICommand NextStatementCommand => new Command(OnNextStatement);
        public ICommand PreviousStatementCommand => new Command(OnPreviousStatement);
        /// <summary>
        /// True when the shown statement is the last one in _statementContexts; Next then submits
        /// instead of advancing.
        /// </summary>
        private bool IsLastStep => _currentIndex == (_statementContexts.Count - 1);

        #endregion

        #region Logic

        /// <summary>
        /// Page data of any other type is ignored, so loading only starts for RatingPageData.
        /// </summary>
        protected override async void OnPageEntered(object pageData)
        {
            if (pageData is RatingPageData raterData)
            {
                await Initialize(raterData);
            }
        }

        private async Task Initialize(RatingPageData raterData)
        {
            IsBusy = true;
            // Stored before anything else because GetParticipantName and the finish step both read
            // it from _raterData.
            _raterData = raterData;
            RoundDto round = await ApiService.GetQuestionnaireRaterRound(raterData.QuestionnaireId, raterData.LanguageId);

            // On a failed fetch the alert is shown and nothing is built, so the category and
            // statement lists stay empty.
            if (round is null)
            {
                Alert.Show(LazyText.TxtFailed, LazyText.TxtCouldNotGetData);
                IsBusy = false;

                return;
            }

            QuestionnaireName = round.QuestionnaireName;

            // Both counters start at 1. categoryIndex picks the colour and the bar corner shape.
            // statementIndex keeps counting across categories, so numbering is global: with
            // categories of 2 and 3 statements, the first statement of the second category shows 3
            // of 5.
            int categoryIndex = 1;
            int statementIndex = 1;
            int totalStatements = round.Categories.Sum(x => x.Statements.Count);
            // Fetched once before the loop and given to every statement.
            string participantName = await GetParticipantName();
            foreach (RaterRoundDto item in round.Categories)
            {
                Color categoryColor = ColorFromCategoryIndex(categoryIndex);

                Categories.Add(new CategoryModel()
                {
                    Title = item.CategoryTitle,
                    Color = categoryColor,
                    Index = categoryIndex,
                    CornerRadius = TopBarCornerRadius(categoryIndex, round.Categories.Count)
                });


                foreach (KeyValuePair<int, string> statement in item.Statements)
                {
                    // The open-text category type starts with SelectedIndex 0 so the all-scored check
                    // and the option conversion accept it without a score choice.
                    _statementContexts.Add(new RateStatementViewModel(this)
                    {
                        CategoryColor = categoryColor,
                        CategoryTypeId = item.CategoryTypeId,
                        CategoryTitle = item.CategoryTitle,
                        IsTextBased = item.CategoryTypeId == (int)QuestionnaireCategoryType.OpenText,
                        SelectedIndex = item.CategoryTypeId == (int)QuestionnaireCategoryType.OpenText ? 0 : (int?)null,
                        FirstName = participantName,
                        StatementId = statement.Key,
                        StatementIndex = statementIndex.ToString(),
                        StatementIndexTotal = totalStatements.ToString(),
                        StatementText = statement.Value
                    });

                    statementIndex++;
                }
                categoryIndex++;
            }

            // The first statement is shown and entered here, but progress is not set, so
            // ProgressPercent stays at its initial 0 until the first step.
            StatementContext = _statementContexts.First();
            StatementContext.StageEntered();

            // Colours are read from Categories after the loop so the list follows category order.
            // The changes are raised by hand because these properties have plain setters.
            CategoryColors = Categories.Select(x => x.Color).ToList();
            OnPropertyChanged(nameof(CategoryColors));
            OnPropertyChanged(nameof(StatementContext));
            OnPropertyChanged(nameof(Categories));

            IsBusy = false;
        }

        /// <summary>
        /// Prefers the name passed in the page data. When HasValue reports none, a positive
        /// ParticipantId fetches that participant and joins first and last name with a space; any
        /// other id gives the fixed text N/A.
        /// </summary>
        private async Task<string> GetParticipantName()
        {
            if (!_raterData.ParticipantName.HasValue())
            {
                if (_raterData.ParticipantId > 0)
                {
                    ParticipantDto participant = await ApiService.GetParticipant(_raterData.ParticipantId);

                    return $"{participant.FirstName} {participant.LastName}";
                }
                else
                {
                    return "N/A";
                }
            }

            return _raterData.ParticipantName;
        }

        /// <summary>
        /// Does nothing on the first statement. Otherwise it steps back without checking the
        /// current selection.
        /// </summary>
        private void OnPreviousStatement(object obj)
        {
            if (_currentIndex > 0)
            {
                _currentIndex--;
                StatementContext = _statementContexts[_currentIndex];
                SetProgress();
                StatementContext.StageEntered();
                OnPropertyChanged(nameof(StatementContext));
                OnPropertyChanged(nameof(TxtNextOrFinish));
            }
        }

        private void OnNextStatement(object obj)
        {
            if (IsLastStep)
            {
                if (ValidateCompleted() && !_isFinished)
                {
                    _isFinished = true;
                    CreateScoreResponse();
                }
            }
            else if (_statementContexts[_currentIndex].IsNoneSelected)
            {
                // A statement that is not last and has no selection blocks moving forward.
                Alert.Show("You must enter a score before proceeding", "");
            }
            else
            {
                if (_currentIndex < _statementContexts.Count - 1)
                {
                    _currentIndex++;
                    StatementContext = _statementContexts[_currentIndex];
                    SetProgress();
                    StatementContext.StageEntered();
                    OnPropertyChanged(nameof(StatementContext));
                    OnPropertyChanged(nameof(TxtNextOrFinish));
                }
            }
        }

        /// <summary>
        /// Checks every statement, not only the current one. Open-text statements pass because
        /// Initialize gives them SelectedIndex 0.
        /// </summary>
        private bool ValidateCompleted()
        {
            if (_statementContexts.Any(x => x.SelectedIndex is null))
            {
                Alert.Show(LazyText.TxtNotComplete, LazyText.TxtAllMustHaveScore);
                return false;
            }

            return true;
        }

        /// <summary>
        /// A missing RaterId means the current user is rating themselves; a rater record of the self
        /// type is created first so its id can go into every answer.
        /// </summary>
        private async void CreateScoreResponse()
        {
            bool isSelfRating = !_raterData.RaterId.HasValue;

            if (isSelfRating)
            {
                // The new rater is built from App.CurrentUser's participant and effective
                // language, tied to the round in the page data. The returned id is written back
                // into _raterData.
                _raterData.RaterId = await ApiService.AddRater(new RaterDto
                {
                    ParticipantID = App.CurrentUser.Participant.ParticipantID,
                    LanguageID = App.CurrentUser.EffectiveLanguage,
                    Email = App.CurrentUser.Participant.Email,
                    FirstName = App.CurrentUser.Participant.FirstName,
                    LastName = App.CurrentUser.Participant.LastName,
                    RaterTypeID = GeneralConstants.SelfRaterTypeId,
                    QuestionnaireRoundID = _raterData.QuestionnaireRoundId
                });
            }

            // One answer per statement, in step order. SelectedIndex.Value relies on
            // ValidateCompleted having rejected any null selection; open-text statements send
            // their text along with the option id that index 0 maps to.
            List<RateAnswerDto> payload = _statementContexts.Select(vm => new RateAnswerDto
            {
                CatergoryTypeId = vm.CategoryTypeId,
                OpenTextAnswer = vm.ScoreText,
                OptionTypeID = vm.IsScoreBased ? GeneralConstants.StatementOptionTypeID : 0, // ScoreBased or OpenText on API
                RaterID = _raterData.RaterId.Value,
                StatementID = vm.StatementId,
                StatementOptionID = ConvertToStatementOptionId(vm.SelectedIndex.Value)
            }).ToList();


            // A failed send shows an alert, and the page still navigates below.
            if (!await ApiService.SendRateAnswers(payload))
            {
                Alert.Show(LazyText.TxtFinalizeFail);
            }

            // A self-rating returns to the ongoing round page with the data that was passed in.
            // Any other rater goes to the thank-you page, which puts the rater name in its title.
            if (isSelfRating)
            {
                await this.GotoPage<OnGoingRoundPage>(_raterData.OnGoingPageData);
            }
            else
            {
                await this.GotoPage<ThankYouPage>(_raterData.RaterName);
            }
        }

        /// <summary>
        /// Maps the zero-based selected index to an option id, where the trailing numbers give the
        /// one-based position: index 3, the fourth choice, becomes Effective. Indexes outside 0 to
        /// 6 throw.
        /// </summary>
        private int ConvertToStatementOptionId(int index)
        {
            switch (index)
            {
                case 0: // 1
                    return (int)StatementOptionIds.Ineffective;
                case 1: // 2
                    return (int)StatementOptionIds.NotVeryEffective;
                case 2: // 3
                    return (int)StatementOptionIds.FarlyEffective;
                case 3: // 4
                    return (int)StatementOptionIds.Effective;
                case 4: // 5
                    return (int)StatementOptionIds.VeryEffective;
                case 5: // 6
                    return (int)StatementOptionIds.ExtremelyEffective;
                case 6: // 7
                    return (int)StatementOptionIds.NotApplicable;
                default:
                    throw new Exception("Not a valid id");
            }
        }

        private void SetProgress()
        {
            // Dividing the index by the last index gives a fraction from 0 to 1: with 5
            // statements, index 2 gives 2 / 4 = 0.5. This only runs after a step, and a step needs
            // at least two statements, so the divisor is never zero.
            ProgressPercent = (double)_currentIndex / (_statementContexts.Count - 1);
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Rounds the two left corners of the first category's bar and the two right corners of the
        /// last one, leaving the middle ones square. With a single category the first case wins.
        /// </summary>
        private CornerRadius TopBarCornerRadius(int index, int total)
        {
            if (index == 1)
                return new CornerRadius(10, 0, 10, 0);

            if (index == total)
                return new CornerRadius(0, 10, 0, 10);

            return new CornerRadius(0, 0, 0, 0);
        }

        /// <summary>
        /// Looks up a property named RateCategoryColor plus the index on Theme.Colors by reflection
        /// (RateCategoryColor3 for the third category) and parses its string value as hex. When no
        /// such property exists the colour falls back to red.
        /// </summary>
        private Color ColorFromCategoryIndex(int index)
        {
            PropertyInfo info = Theme.Colors.GetType().GetProperty("RateCategoryColor" + index);

            if (info != null)
            {
                return Color.FromHex((string)info.GetValue(Theme.Colors));
            }

            return Color.FromHex("#FF0000");
        }

        #endregion
    }
}
