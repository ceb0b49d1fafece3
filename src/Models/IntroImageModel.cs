/*
 * Wraps one image source, held in a property named ImageName.
 */
using Xamarin.Forms;

namespace DrameMex.Mobile.Models
{
    public class IntroImageModel
    {
        public ImageSource ImageName { get; set; }
    }
}
