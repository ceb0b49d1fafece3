/*
 * Holds the labels and the two ranked category lists, highest and lowest, which ResultViewModel
 * fills before the second result tab is shown.
 */
using DrameMex.Mobile.Models;
using Xamarin.Forms;
using MvvmHelpers;
using System.Collections.Generic;

namespace DrameMex.Mobile.ViewModels
{
    public class ResultTwoViewModel : ViewModelBase
    {
		public string TxtHighest { get { return Translate("Highest"); } }
		public string TxtLowest { get { return Translate("Lowest"); } }

		public List<CategoryRank> TopResults { get; set; }
        public List<CategoryRank> BottomResults { get; set; }

        public ResultTwoViewModel() : base()
        {
            Title = Translate("Highest/Lowest");
        }
    }
}
