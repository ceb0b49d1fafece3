/*
 * Counts a round's raters per type in pairs: NumberOfX is how many raters of that type the round
 * has, and NumberOfCompletedX is how many of them have answered. The difference gives those still
 * to answer. For example, 5 colleagues with 3 completed leaves 2.
 */
using System;
using System.Collections.Generic;

namespace DrameMex.Mobile.Models.Api
{
    /// <summary>
    /// Summary of one round: its dates, its raters and how many of each type have answered.
    /// </summary>
    public class OnGoingRoundDto
    {
        public DateTime StartDate { get; set; }
        public DateTime LastSubmissionDate { get; set; }
        public string QuestionnaireName { get; set; }
        public int QuestionnaireId { get; set; }
        public int QuestionnaireRoundId { get; set; }
        public List<RaterDto> Raters { get; set; } = new List<RaterDto>();
        public bool HasSelfRated { get; set; }
        public int NumberOfRaters { get; set; }
        public int NumberOfCompleted { get; set; }
        public int NumberOfCustomers { get; set; }
        public int NumberOfCompletedCustomers { get; set; }
        public int NumberOfManagers { get; set; }
        public int NumberOfCompletedManagers { get; set; }
        public int NumberOfColleagues { get; set; }
        public int NumberOfCompletedColleagues { get; set; }
        public int NumberOfSubordinates { get; set; }
        public int NumberOfCompletedSubordinates { get; set; }
    }
}
