/*
 * Sent through MessagingCenter, under an empty message name, to report an error.
 */
namespace DrameMex.Mobile.Models.Messages
{
    public class ErrorMessage
    {
        public string Title { get; set; }
        public string Message { get; set; }
    }
}
