/*
 * Shows one result chart at a time: the rater-type command takes the picture bytes for that type
 * from ChartPictures and turns them into an image source, and Initialize starts on the manager
 * chart.
 */
using DrameMex.Mobile.Utilities;
using MvvmHelpers;
using System.Collections.Generic;
using System.IO;
using System.Windows.Input;
using Xamarin.Forms;
using DrameMex.Mobile.Models;

namespace DrameMex.Mobile.ViewModels
{
    public class ResultOneViewModel : ViewModelBase
    {
		public string TxtManagers { get { return Translate("Managers"); } }
		public string TxtSubordinates { get { return Translate("Subordinates"); } }
		public string TxtColleagues { get { return Translate("Colleagues"); } }
		public string TxtContacts { get { return Translate("Contacts"); } }

		/// <summary>
		/// Keyed by the integer value of RaterTypes. It must be set, with an entry for each
		/// selectable type, before Initialize or the command runs.
		/// </summary>
		public Dictionary<int, byte[]> ChartPictures { get; set; }
        public ImageSource GraphImageSource { get; set; }

        public List<CategoryResultAverage> CategoriesResults { get; set; }

        public ICommand RateTypeChangedCommand => new Command(OnSelectRaterType);

        public ResultOneViewModel() : base()
        {
            Title = Translate("Results");
        }

        public void Initialize()
        {
            OnSelectRaterType(RaterTypes.Manager);
        }

        private void OnSelectRaterType(object obj)
        {
            RaterTypes type = (RaterTypes)obj;

            byte[] chart = ChartPictures[(int)type];

            // The factory makes a fresh stream over the same bytes each time the image is loaded.
            GraphImageSource = ImageSource.FromStream(() => new MemoryStream(chart));
            OnPropertyChanged(nameof(GraphImageSource));
            OnPropertyChanged(nameof(CategoriesResults));
        }
    }
}
