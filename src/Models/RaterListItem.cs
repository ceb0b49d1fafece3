/*
 * Holds one rater's name, email, type, id, language and optional invitation date for showing in a
 * list.
 */
using System;

namespace DrameMex.Mobile.Models
{
    public class RaterListItem
    {
        public string FullName { get; set; }
        public string Email { get; set; }
        public string RaterType { get; set; }
        public int RaterID { get; set; }
        public string Language { get; set; }
        public DateTime? InvitationDate { get; set; }
        /// <summary>
        /// Null when no invitation date is set; otherwise the date in the current culture's short
        /// date format.
        /// </summary>
        public string InvitationDateDisplay => InvitationDate?.ToShortDateString();
    }
}
