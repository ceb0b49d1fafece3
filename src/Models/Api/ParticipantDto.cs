/*
 * Serves as the signed-in user's record: EditProfileViewModel edits App.CurrentUser.Participant in
 * place, sends it to the server and stores it with LocalStorage.SetUser. A null in one of the
 * nullable choice IDs matches no picker item.
 */
using System;

namespace DrameMex.Mobile.Models.Api
{
    /// <summary>
    /// A participant as the server sends it; AuthTokenHashed is computed locally by LocalStorage.
    /// </summary>
    public class ParticipantDto
    {
        public int ParticipantID { get; set; }
        public string Email { get; set; }
        /// <summary>
        /// Filled only while an update is sent; EditProfileViewModel clears it right after the
        /// call.
        /// </summary>
        public string Password { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public int LanguageID { get; set; }
        public int OrganisationID { get; set; }
        public Guid? TeamId { get; set; }
        public string AuthToken { get; set; }
        public string AuthTokenHashed { get; set; }
        public string AccessTokenLinkedIn { get; set; }
        public int? GenderID { get; set; }
        public int? AgeID { get; set; }
        public int? IndustryID { get; set; }
        public int? CountryID { get; set; }
    }
}
