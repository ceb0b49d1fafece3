/*
 * Keeps pending payments and the saved participant as JSON in Xamarin.Essentials Preferences, each
 * under its own key. Readers deserialize on every call and return an empty list or null when
 * nothing is stored.
 */
using System.Collections.Generic;
using DrameMex.Mobile.Models;
using DrameMex.Mobile.Models.Api;
using Newtonsoft.Json;
using Xamarin.Essentials;

namespace DrameMex.Mobile.Utilities
{
    public class LocalStorage
    {
        public static void SetPaymentPending(List<Payment> pendingpayments)
        {
            // An empty list is stored as "[]" and reads back as an empty list.
            string json = JsonConvert.SerializeObject(pendingpayments);
            Preferences.Set(SharedPreferencesKeys.PendingPaymentKey, json);
        }

        public static List<Payment> GetPendingPayments()
        {
            string json = Preferences.Get(SharedPreferencesKeys.PendingPaymentKey, null);
            if (json.HasValue())
            {
                return JsonConvert.DeserializeObject<List<Payment>>(json);
            }
            return new List<Payment>();
        }

        /// <summary>
        /// Null clears the saved user. Otherwise AuthTokenHashed is set on the caller's own object,
        /// from the token, the email and a fixed suffix, before it is saved.
        /// </summary>
        public static void SetUser(ParticipantDto participant)
        {
            if (participant == null)
            {
                Preferences.Set(SharedPreferencesKeys.SavedUserKey, null);
                return;
            }
            participant.AuthTokenHashed = (participant.AuthToken + participant.Email + "HASH-SALT-PLACEHOLDER").GetUrlEncodedHashString();
            string json = JsonConvert.SerializeObject(participant);
            Preferences.Set(SharedPreferencesKeys.SavedUserKey, json);
        }

        public static ParticipantDto GetUser()
        {
            // Missing or blank JSON returns null, as it does after ResetUser or SetUser(null).
            string json = Preferences.Get(SharedPreferencesKeys.SavedUserKey, null);
            if (json.HasValue())
            {
                return JsonConvert.DeserializeObject<ParticipantDto>(json);
            }
            return null;
        }

        public static void ResetUser()
        {
            Preferences.Set(SharedPreferencesKeys.SavedUserKey, null);
        }
    }
}
