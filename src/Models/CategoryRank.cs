/*
 * Pairs a numbered, named category with one average value, deriving from ViewModelBase.
 */
using DrameMex.Mobile.ViewModels;

namespace DrameMex.Mobile.Models
{
    public class CategoryRank : ViewModelBase
    {
        public int Number { get; set; }
        public string Name { get; set; }
        public double Average { get; set; }
    }
}
