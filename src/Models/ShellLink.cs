/*
 * Holds one link's text and URL, with a flag for whether it is hidden.
 */
namespace DrameMex.Mobile.Models
{
    public class ShellLink
    {
        public bool IsHidden { get; set; }
        public string Text { get; set; }
        public string Url { get; set; }
    }
}
