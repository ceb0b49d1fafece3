/*
 * Holds one round's start and end dates, a fixed-format end-date string, and an ongoing check that
 * compares dates only.
 */
using System;

namespace DrameMex.Mobile.Models.Api
{
    public class QuestionnaireRoundDataDto
    {

        public int QuestionnaireRoundID { get; set; }
        public DateTime EndDate { get; set; }
        public string EndDateDisplay => EndDate.ToString("yyyy-MM-dd");
        public DateTime StartDate { get; set; }
        /// <summary>
        /// Times are dropped, so the round stops being ongoing on its end day itself.
        /// </summary>
        public bool IsOngoing => DateTime.Now.Date < EndDate.Date;
    }
}
