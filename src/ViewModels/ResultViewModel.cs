/*
 * Loads one questionnaire round's results and splits them into three tab view models: charts with
 * category averages, highest and lowest categories, and open-text comments grouped by rater type.
 * The three show flags act as tabs, starting on page one. All three view models are built in one
 * background task, then announced, and the first chart is selected.
 */
using DrameMex.Mobile.Models;
using DrameMex.Mobile.Models.Api;
using DrameMex.Mobile.Models.Navigation;
using DrameMex.Mobile.Utilities;
using MvvmHelpers;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace DrameMex.Mobile.ViewModels
{
    public class ResultViewModel : ShellViewModelBase
    {
        private bool _showPageOne = true;
        private bool _showPageTwo;
        private bool _showPageThree;
        /// <summary>
        /// Kept from the fetch so the background task can read it. Each page entry replaces it.
        /// </summary>
        private QuestionnaireRoundResultDto _result;

        public string TxtResultPageOneTitle { get { return Translate("Results"); } }
        public string TxtResultPageTwoTitle { get { return Translate("High/Low"); } }
        public string TxtResultPageThreeTitle { get { return Translate("Open text comments"); } }

        public ResultOneViewModel PageOneData { get; set; }
        public ResultTwoViewModel PageTwoData { get; set; }
        public ResultThreeViewModel PageThreeData { get; set; }

        /// <summary>
        /// Each command writes all three flags, keeping exactly one of them true.
        /// </summary>
        public ICommand ShowPageOneCommand => new Command((c) => { ShowPageOne = true;  ShowPageTwo = false; ShowPageThree = false; });
        public ICommand ShowPageTwoCommand => new Command((c) => { ShowPageOne = false; ShowPageTwo = true;  ShowPageThree = false; });
        public ICommand ShowPageThreeCommand => new Command((c) => { ShowPageOne = false; ShowPageTwo = false; ShowPageThree = true; });

        public bool ShowPageOne
        {
            get => _showPageOne;
            set
            {
                SetProperty(ref _showPageOne, value);
            }
        }
        public bool ShowPageTwo
        {
            get => _showPageTwo;
            set
            {
                SetProperty(ref _showPageTwo, value);
            }
        }
        public bool ShowPageThree
        {
            get => _showPageThree;
            set
            {
                SetProperty(ref _showPageThree, value);
            }
        }

        public ResultViewModel() : base()
        {
            Title = Translate("Results");       
        }

        protected override async void OnPageEntered(object pageData)
        {
            // The cast expects ResultPageData, whose round id selects the results to fetch.
            ResultPageData roundData = (ResultPageData)pageData;
            QuestionnaireName = roundData.QuestionnaireName;

            IsBusy = true;

            _result = await ApiService.GetQuestionnaireRoundResult(roundData.QuestionnaireRoundID);

            // On a null result the alert is shown and the page view models stay unset.
            if (_result == null)
            {
                IsBusy = false;
                Alert.Show(LazyText.TxtNoResultsAvail);
                return;
            }

            await Task.Factory.StartNew(() =>
            {
                // The counter is captured by the Select lambda and increments as ToList walks the
                // entries, so categories are numbered 1, 2, 3 in the order the result gives them.
                int categoryNumber = 1;
                PageOneData = new ResultOneViewModel()
                {
                    ChartPictures = _result.ChartPictures,

                    CategoriesResults = _result.CategoriesAndStatementResults.Select(x =>
                                                        new CategoryResultAverage()
                                                            {
                                                                Name = x.Key,
                                                                Averages = x.Value,
                                                                Number = categoryNumber++
                                                            }).ToList()
                };

                // Separate counters number each list from 1. Top results keep the order the result
                // gives. Bottom results are first sorted ascending by average, so the lowest is
                // number 1: averages 3.2, 2.5 and 4.0 come out as 2.5, 3.2, 4.0, numbered 1 to 3.
                int topNumber = 1;
                int bottomNumber = 1;
                PageTwoData = new ResultTwoViewModel()
                {
                    TopResults = _result.TopResults.Select(x => 
                                                    new CategoryRank()
                                                    {
                                                        Name = x.Key,
                                                        Average = x.Value,
                                                        Number = topNumber++
                                                    }).ToList(),

					BottomResults = _result.BottomResults.OrderBy(a => a.Value).Select(x =>
													new CategoryRank()
													{
                                                        Name = x.Key,
                                                        Average = x.Value,
                                                        Number = bottomNumber++,
													}).ToList(),
				};

                PageThreeData = new ResultThreeViewModel()
                {
                    OpenTextResults = _result.OpenTextResults.Select(question => new QuestionComments(){
                                                                            Question = question.OpenTextQuestion,
                                                                            Answers = question.RaterTypeAnswers.GroupBy(answer => answer.RaterType)
                                                                                       .Select(group => new AnswerGroup()
                                                                                            {
                                                                                                RaterType = group.Key,
                                                                                                Comments = group.Select(answer => answer.Answer).ToList()
                                                                                            }).ToList()
                                                                }).ToList()
                };
                    
                // These properties have plain setters, so changes are raised by hand.
                // PageOneData.Initialize then shows the manager chart, which needs ChartPictures
                // to be set already.
                OnPropertyChanged(nameof(PageOneData));
                OnPropertyChanged(nameof(PageTwoData));
                OnPropertyChanged(nameof(PageThreeData));
                PageOneData.Initialize();

                IsBusy = false;
            });
        }
    }
}
