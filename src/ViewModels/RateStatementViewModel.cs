/*
 * Holds one statement on the rating page together with its seven-choice score picker, whose state
 * lives in a bool array exposed as IsSelected0 to IsSelected6. A tap on a choice goes through
 * OnScoreTapped, which leaves at most one choice set, records SelectedIndex, and then positions
 * the caption of the chosen score under its column. The view model starts busy and shows loading
 * text until the parent calls StageEntered, which switches to the prompt for the statement.
 */
using DrameMex.Mobile.Utilities;
using System;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace DrameMex.Mobile.ViewModels
{
    public class RateStatementViewModel : ViewModelBase
    {
        public RateViewModel Parent { get; set; }
        public int StatementId { get; set; }
        public string StatementIndex { get; set; }
        public string StatementIndexTotal { get; set; }
        public Color CategoryColor { get; set; }
        public string CategoryTitle { get; set; }
        public int CategoryTypeId { get; set; }
        public string FirstName { get; set; }
        public string StatementText { get; set; }
        public string ScoreText { get => _scoreText; set => SetProperty(ref _scoreText, value); }
        public bool IsTextBased { get; set; }
        public bool IsScoreBased => !IsTextBased;
        /// <summary>
        /// One flag per score column; indexes 0 to 5 follow ScoreTexts from ineffective to
        /// extremely effective, and index 6 is N/A.
        /// </summary>
        private bool[] _isSelected = new bool[7];
        public int? SelectedIndex { get; set; }
        public bool IsSelected0 { get => _isSelected[0]; set => SetProperty(ref _isSelected[0], value); }
        public bool IsSelected1 { get => _isSelected[1]; set => SetProperty(ref _isSelected[1], value); }
        public bool IsSelected2 { get => _isSelected[2]; set => SetProperty(ref _isSelected[2], value); }
        public bool IsSelected3 { get => _isSelected[3]; set => SetProperty(ref _isSelected[3], value); }
        public bool IsSelected4 { get => _isSelected[4]; set => SetProperty(ref _isSelected[4], value); }
        public bool IsSelected5 { get => _isSelected[5]; set => SetProperty(ref _isSelected[5], value); }
        public bool IsSelected6 { get => _isSelected[6]; set => SetProperty(ref _isSelected[6], value); }
        /// <summary>
        /// Text-based statements never count as unanswered, whatever the flags hold.
        /// </summary>
        public bool IsNoneSelected => _isSelected.All(x => !x) && !IsTextBased;

        public string SelectedScoreText { get => _selectedScoreText; set => SetProperty(ref _selectedScoreText, value); }
        public Thickness SelectedScoreTextMargin { get => _selectedScoreTextMargin; set => SetProperty(ref _selectedScoreTextMargin, value); }

        public ICommand ScoreTappedCommand => new Command(OnScoreTapped);

        public RateStatementViewModel(RateViewModel parent)
        {
            Parent = parent;
            // Busy until StageEntered, which also switches TxtEvaluateOn from the loading text to
            // the prompt and raises its change.
            IsBusy = true;
        }

        public string TxtEvaluateOn => IsBusy? Translate("Loading scenario. Please wait...") : Translate("Evaluate") + " " + FirstName + " " + Translate("based on...");
        public string TxtInEffective => Translate("Ineffective");
        public string TxtNotVeryEffective => Translate("Not very effective");
        public string TxtFairlyEffective => Translate("Fairly effective");
        public string TxtEffective => Translate("Effective");
        public string TxtVeryEffective => Translate("Very effective");
        public string TxtExtremelyEffective => Translate("Extremely effective");
        public string TxtNa => Translate("N/A");
        public string TxtTextPlaceholder => Translate("Please add some notes...");

        /// <summary>
        /// Order must match the IsSelected indexes, since SetScoreText picks the caption by
        /// SelectedIndex.
        /// </summary>
        public string[] ScoreTexts => new[]{
                TxtInEffective,
                TxtNotVeryEffective,
                TxtFairlyEffective,
                TxtEffective,
                TxtVeryEffective,
                TxtExtremelyEffective,
                TxtNa };

        private string _scoreText;
        private string _selectedScoreText;
        private Thickness _selectedScoreTextMargin;

        public void StageEntered()
        {
            IsBusy = false;
            OnPropertyChanged(nameof(TxtEvaluateOn));
            // IsTextBased has no setter notification and IsScoreBased is derived from it, so both
            // are announced here.
            OnPropertyChanged(nameof(IsTextBased));
            OnPropertyChanged(nameof(IsScoreBased));
        }

        private void ResetAll()
        {
            // Goes through the property setters rather than the array, so each cleared flag raises
            // its change notice.
            foreach (var propertyInfo in this.GetType().GetProperties().Where(p => p.Name.StartsWith("IsSelected") && p.PropertyType == typeof(bool)))
            {
                propertyInfo.SetValue(this, false);
            }
        }

        private void OnScoreTapped(object index)
        {
            // Reads the tapped flag before clearing, so a second tap on the same choice toggles it
            // off. With IsSelected2 set, tapping 2 gives a value of false, clears all flags and
            // leaves SelectedIndex null, while tapping 4 instead clears 2 and sets 4.
            var propertyInfo = this.GetType().GetProperty($"IsSelected{index}");
            var value = !(bool)propertyInfo.GetValue(this);
            ResetAll();
            propertyInfo.SetValue(this, value);
            SelectedIndex = value ? (int?)index : null;
            SetScoreText();
        }

        private void SetScoreText()
        {
            if (SelectedIndex.HasValue)
            {
                SelectedScoreText = ScoreTexts[SelectedIndex.Value];
                // Each of the seven columns takes an equal share of the main page width, and the
                // caption's left margin is that share times the index. On a 350-wide page,
                // choosing 3 gives a column width of 50 and a left margin of 150.
                var controlWidth = Application.Current.MainPage.Width / 7;
                SelectedScoreTextMargin = new Thickness(controlWidth * SelectedIndex.Value, 0, 0, 0);
            }
            else
            {
                // With nothing chosen, the caption is cleared and the previous margin is kept.
                SelectedScoreText = null;
            }
        }
    }
}
