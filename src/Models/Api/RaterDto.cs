/*
 * Describes one rater: name, email, type, language, and the round and participant they belong to.
 * The invitation and reminder dates are null when unset.
 */
using System;

namespace DrameMex.Mobile.Models.Api
{
    public class RaterDto
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public int RaterTypeID { get; set; }
        public int RaterID { get; set; }
        public int LanguageID { get; set; }
        public int QuestionnaireRoundID { get; set; }
        public int ParticipantID { get; set; }
        public DateTime? InvitationDate { get; set; }
        public DateTime? ReminderDate { get; set; }
    }
}
