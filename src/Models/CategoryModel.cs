/*
 * Describes how one category is shown: its title, color, position index and corner rounding.
 */
using Xamarin.Forms;

namespace DrameMex.Mobile.Models
{
    public class CategoryModel
    {
        public string Title { get; set; }
        public Color Color { get; set; }
        public int Index { get; set; }
        public CornerRadius CornerRadius { get; set; }
    }
}
