/*
 * Posts a ToastMessage with the given text through MessagingCenter under an empty key, for
 * whatever subscriber shows it.
 */
using DrameMex.Mobile.Models.Messages;
using Xamarin.Forms;

namespace DrameMex.Mobile.Utilities
{
    public static class Toast
    {
        public static void Show(string message)
        {
            MessagingCenter.Send(new ToastMessage
            {
                Message = message
            }, string.Empty);
        }
    }
}
