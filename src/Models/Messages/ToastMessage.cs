/*
 * Holds only the text of a toast notice.
 */
namespace DrameMex.Mobile.Models.Messages
{
    public class ToastMessage
    {
        public string Message { get; set; }
    }
}
