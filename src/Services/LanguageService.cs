using DrameMex.Mobile.Models.Api;
using Xamarin.Forms;
using System.Diagnostics;
using System.Linq;

namespace DrameMex.Mobile.Services
{
    public class LanguageService
    {
        private ApiService ApiService => DependencyService.Get<ApiService>();

        /// <summary>
        /// Looks the text up in the current translations. A match with a null Translation falls
        /// back to its key.
        /// </summary>
        public string Translate(string text)
        {
            var translation = App.CurrentUser.Translations.FirstOrDefault(x => x.Key == text);

            if (translation != null)
                return translation.Translation != null ? translation.Translation : translation.Key;

            //If translation is not found in current language
            //we return the original text
            var location = new StackTrace().GetFrame(2).GetMethod().Name;

            //Log it server side with current location; the list is read on the UI thread, so it
            //is added to there
            this.ApiService.CreateTranslation(text, location).ContinueWith(item => Device.BeginInvokeOnMainThread(() => App.CurrentUser.Translations.Add(item.Result)));


            return text;
        }
    }
}
