/*
 * Turns a LinkedIn sign-in result into a logged-in user. The constructor listens for a cancel
 * message and a token message. Each handler unsubscribes first. It then either returns to the
 * login page, or, for a token whose lifetime parses, builds an expiry date and calls
 * OnLinkedInLoginSuccess. That method loads the LinkedIn profile, saves it as a participant on the
 * server and locally, and shows the page the current-user service builds. Any failure there
 * reports an error and returns to login.
 */
using System;
using DrameMex.Mobile.Models;
using DrameMex.Mobile.Models.Api;
using DrameMex.Mobile.Models.Messages;
using DrameMex.Mobile.Services;
using DrameMex.Mobile.Utilities;
using DrameMex.Mobile.Views;
using Xamarin.Forms;

namespace DrameMex.Mobile.ViewModels
{
    public class LinkedInLoginViewModel : ViewModelBase
    {
        public string TxtLinkedInErrorTitle => Translate("LinkedIn Error");
        public string TxtLinkedInErrorBody => Translate("Could not log in through linkedin, try again later");
        public string TxtCommonError => Translate("Oops. Something went wrong");

        public LinkedInLoginViewModel()
        {
            // Both subscriptions use the empty string as message key, matching the Send and
            // Unsubscribe calls, and keep this instance subscribed until Unsubscribe runs.
            MessagingCenter.Subscribe<LinkedInLoginCancelledMsg>(this, string.Empty, (msgData) =>
            {
                Unsubscribe();
                Application.Current.MainPage = new LogInPage();
            });
            MessagingCenter.Subscribe<LinkedInLoginMsg>(this, string.Empty, (linkedInLoginMsg) =>
            {
                Unsubscribe();
                // The lifetime arrives as text in seconds; null or non-numeric text makes TryParse
                // fail and the error branch runs.
                var expTimeSuccess = int.TryParse(linkedInLoginMsg.LinkedInAccessTokenExpTime, out int expTime);

                if (!expTimeSuccess)
                {
                    MessagingCenter.Send(new ErrorMessage
                    {
                        Title = TxtLinkedInErrorTitle,
                        Message = TxtLinkedInErrorBody
                    }, string.Empty);
                    Application.Current.MainPage = new LogInPage();
                    return;
                }

                // Seconds become whole days, with halves rounded to even: 5184000 gives 60, 129600
                // (1.5 days) gives 2, 216000 (2.5 days) gives 2, and anything up to 43200 gives 0,
                // so the expiry is now.
                var days = (int) Math.Round(expTime / (decimal) 3600 / (decimal) 24, MidpointRounding.ToEven);
                var expDate = DateTime.Now.AddDays(days);

                var linkedInData = new LinkedInAccessTokenData
                {
                    AccessToken = linkedInLoginMsg.LinkedInAccessToken,
                    ExpDate = expDate
                };

                OnLinkedInLoginSuccess(linkedInData);
            });
        }

        /// <summary>
        /// Each visit to the LinkedIn page makes a new view model, so the one that handled the
        /// result stops listening.
        /// </summary>
        private void Unsubscribe()
        {
            MessagingCenter.Unsubscribe<LinkedInLoginCancelledMsg>(this, string.Empty);
            MessagingCenter.Unsubscribe<LinkedInLoginMsg>(this, string.Empty);
        }

        public void Init(object navData)
        {
        }

        private async void OnLinkedInLoginSuccess(LinkedInAccessTokenData linkedInData)
        {
            try
            {
                var linkedInInfo = await ApiService.GetLinkedInUserData(linkedInData.AccessToken);

                //a failed lookup triggers the catch below and informs the user
                if (linkedInInfo == null) throw new Exception(ApiService.LastApiError);

                var participantObj = new ParticipantDto
                {
                    Email = linkedInInfo.EmailAddress,
                    FirstName = linkedInInfo.LocalizedFirstName,
                    LastName = linkedInInfo.LocalizedLastName,
                    LanguageID = SharedPreferencesKeys.DefaultLanguageId,
                    OrganisationID = 1,
                    AccessTokenLinkedIn = linkedInData.AccessToken
                };

                // If this returns null, reading addedUser below throws and the catch reports the
                // LinkedIn error.
                var addedUser = await ApiService.AddOrUpdateParticipant(participantObj);

                //save everything else in the apps datastore
                addedUser.AuthTokenHashed =
                    (addedUser.AuthToken + addedUser.Email + "API_KEY_PLACEHOLDER").GetUrlEncodedHashString();
                // Unlike the password login, which copies the current team, a LinkedIn login
                // stores the user with no team.
                addedUser.TeamId = null;

                LocalStorage.SetUser(addedUser);

                var page = await DependencyService.Get<CurrentUserService>().Initialize();
                Application.Current.MainPage = page;
            }
            catch
            {
                // Every exception from the profile lookup, the save or the initialization ends
                // here, with the same error text and a fresh login page.
                MessagingCenter.Send(new ErrorMessage
                {
                    Title = TxtLinkedInErrorTitle,
                    Message = TxtLinkedInErrorBody
                }, string.Empty);
                Application.Current.MainPage = new LogInPage();
            }
        }
    }
}
