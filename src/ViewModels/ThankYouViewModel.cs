/*
 * Closing page after rating: the title greets the rater by the name passed as page data, and Done
 * swaps the whole app root for a fresh login page.
 */
using DrameMex.Mobile.Views;
using System.Windows.Input;
using Xamarin.Forms;

namespace DrameMex.Mobile.ViewModels
{
    public class ThankYouViewModel : ViewModelBase
    {
		public string TxtThankYou { get { return Translate("Thank you for your participation"); } }
		public string TxtSmallText { get { return Translate("Please log in again to participate in different round"); } }
		public string TxtDoneRating { get { return Translate("Done"); } }

		public ICommand OnDoneRatingCommand => new Command(OnGotoLoginPage);

        protected override void OnPageEntered(object pageData)
        {
            // Only the fixed text is translated; the rater's name is put in after.
            Title = $"{Translate("Thank you")} {(string)pageData}";
        }

        /// <summary>
        /// Replacing MainPage drops the current navigation stack, so the user starts again from
        /// login.
        /// </summary>
        private void OnGotoLoginPage(object obj)
        {
            Application.Current.MainPage = new LogInPage();
        }
    }
}
