/*
 * Lists open-text questions with their comments and shows one question's details on request:
 * ShowDetailsCommand takes the question text, selects the matching entry and opens the details,
 * and CloseDetailsCommand hides them.
 */
using DrameMex.Mobile.Models;
using Xamarin.Forms;
using MvvmHelpers;
using System.Collections.Generic;
using System.Windows.Input;
using System.Linq;

namespace DrameMex.Mobile.ViewModels
{
    public class ResultThreeViewModel : ViewModelBase
    {
        private bool _showDetails;

        public string TxtComments { get { return Translate("Comments"); } }
        public bool ShowDetails
        {
            get => _showDetails;

            set
            {
                SetProperty(ref _showDetails, value);
            }
        }
        public List<QuestionComments> OpenTextResults { get; set; } = new List<QuestionComments>();
        public QuestionComments SelectedQuestion { get; set; }

        public ICommand ShowDetailsCommand => new Command(OnShowDetails);
        public ICommand CloseDetailsCommand => new Command((x) => { ShowDetails = false; });

        public ResultThreeViewModel() : base()
        {
            Title = Translate("Open text comments");
        }

        private void OnShowDetails(object obj)
        {
            string question = (string)obj;
            // Matches on question text and takes the first match, so the text must be present in
            // OpenTextResults.
            SelectedQuestion = OpenTextResults.First(x => x.Question == question);
            OnPropertyChanged(nameof(SelectedQuestion));
            ShowDetails = true;
        }
    }
}
