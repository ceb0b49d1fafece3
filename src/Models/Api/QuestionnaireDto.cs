/*
 * Describes a questionnaire received from the API and adds read-only display values derived from
 * its rounds. The round list starts empty. The computed members read the list on every get and
 * compare against the local clock, so they change over time and nothing is cached. EndDate and
 * Progress use only the first round in the list, whatever the order of the other rounds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DrameMex.Mobile.Utilities;
using Xamarin.Forms;

namespace DrameMex.Mobile.Models.Api
{
    public class QuestionnaireDto
    {
        public int QuestionnaireID { get; set; }
        public string QuestionnaireName { get; set; }
        public int OwnerOrganisationID { get; set; }
        public string QuestionnaireDescription { get; set; }
        public bool Active { get; set; }
        public bool IsCommon { get; set; }
        public List<QuestionnaireRoundDataDto> QuestionnaireRoundData { get; set; } = new List<QuestionnaireRoundDataDto>();
        /// <summary>
        /// Builds a new list on every get, holding rounds whose EndDate is already before now.
        /// </summary>
        public List<QuestionnaireRoundDataDto> FinishedQuestionnaireRoundData => QuestionnaireRoundData.Where(a => a.EndDate < DateTime.Now).ToList();
        public bool IsPurchased { get; set; }
        public string IconFont { get; set; }
        public byte[] QuestionnaireIcon { get; set; }

        public ImageSource QuestionnaireIconSource
        {
            get
            {
                if (QuestionnaireIcon != null && QuestionnaireIcon.Length > 0)
                {
                    // The factory opens a fresh stream over the array each time the image loads,
                    // so it can be read more than once.
                    return ImageSource.FromStream(() => new MemoryStream(QuestionnaireIcon));
                }

                return null;
            }
        }

        /// <summary>
        /// This is false when the list is null or holds no ongoing round.
        /// </summary>
        public bool IsOngoing => QuestionnaireRoundData?.Any(a => a.IsOngoing) ?? false;
        /// <summary>
        /// Ongoing questionnaires are drawn at 0.6 opacity and others fully opaque.
        /// </summary>
        public double IsOngoingOpacity => IsOngoing ? 0.6 : 1;
        public bool IsFinished => QuestionnaireRoundData.Any(a => a.EndDate < DateTime.Now);
        /// <summary>
        /// With no rounds this falls back to DateTime.MaxValue, so DaysLeft then shows a very large
        /// count.
        /// </summary>
        public DateTime EndDate => QuestionnaireRoundData?.FirstOrDefault()?.EndDate ?? DateTime.MaxValue;
        public string FontAwesomeIconFont => IconFont.HasValue() ? "&#x" + IconFont : "&#xf05e;";
        public string EndDateDisplay => EndDate.ToShortDateString();
        /// <summary>
        /// Days truncates toward zero, so 2.9 days left shows "2". After the end date the count
        /// goes to zero or negative.
        /// </summary>
        public string DaysLeft => (EndDate - DateTime.Now).Days.ToString();
        public double Progress
        {
            get
            {
                var round = QuestionnaireRoundData.FirstOrDefault();

                if (round == null)
                    return 0;

                // Counted with the day's fraction, so a round shorter than one day is not zero.
                var totalDaysInRange = round.EndDate.Subtract(round.StartDate).TotalDays;

                // Only whole elapsed days count here, while the divisor includes the fraction. For
                // example, 10.7 days into a 20-day round gives 10 / 20 = 0.5. The result is not
                // clamped, so it goes negative before the start and above 1 after the end. Equal
                // start and end dates give a zero divisor, which produces infinity or NaN, not an
                // exception.
                return DateTime.Now.Subtract(round.StartDate).Days / totalDaysInRange;

            }
        }
    }
}
