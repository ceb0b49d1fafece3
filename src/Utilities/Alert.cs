/*
 * Shows alerts to the user. Plain alerts are posted as an ErrorMessage through MessagingCenter for
 * whatever subscriber displays them, while questions open a QuestionDialog popup and wait for its
 * answer.
 */
using DrameMex.Mobile.Models.Messages;
using DrameMex.Mobile.Views.Popups;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace DrameMex.Mobile.Utilities
{
    public static class Alert
    {
        public static void Show(string title)
        {
            Show(title, string.Empty);
        }

        public static void Show(string title, string message)
        {
            MessagingCenter.Send(new ErrorMessage
            {
                Title = title,
                Message = message
            }, string.Empty);
        }

        /// <summary>
        /// Completes only once the dialog sets a result on the passed TaskCompletionSource; pushing
        /// the popup alone does not end the wait.
        /// </summary>
        public static async Task<bool> ShowQuestion(string message)
        {
            var proceed = new TaskCompletionSource<bool>();

            var alert = new QuestionDialog(message, proceed);

            await PopupNavigation.Instance.PushAsync(alert);

            return await proceed.Task;
        }
    }
}
