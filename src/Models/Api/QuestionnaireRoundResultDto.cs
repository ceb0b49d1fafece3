/*
 * Carries the outcome of one round. This covers invited and completed rater counts, completion
 * counts per rater group, chart images keyed by integer, statement averages per category name, top
 * and bottom scores by name, and open-text answers. Only OpenTextResults starts non-null, and the
 * dictionaries stay null until assigned.
 */
using System;
using System.Collections.Generic;

namespace DrameMex.Mobile.Models.Api
{
    public class QuestionnaireRoundResultDto
    {
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public string QuestionnaireName { get; set; }

        public int NumberOfRatersCompleted { get; set; }
        public int NumberOfRatersInvited { get; set; }
        public int NrOfCompletedSubordinates { get; set; }
        public int NrOfCompletedColleagues { get; set; }
        public int NrOfCompletedCustomers { get; set; }
        public int NrOfCompletedManagers { get; set; }
        /// <summary>
        /// Counts only these four groups. One completed colleague and zero elsewhere gives true,
        /// and all four at zero gives false.
        /// </summary>
        public bool HasEnoughCompletedRaters => NrOfCompletedColleagues > 0 || NrOfCompletedCustomers > 0 || NrOfCompletedManagers > 0 || NrOfCompletedSubordinates > 0;
        public Dictionary<int, byte[]> ChartPictures { get; set; }
        public Dictionary<string, List<QuestionnaireRoundDetailResultDto>> CategoriesAndStatementResults { get; set; }
        public Dictionary<string, double> TopResults { get; set; }
        public Dictionary<string, double> BottomResults { get; set; }
        public List<OpenTextQuestionsDto> OpenTextResults { get; set; } = new List<OpenTextQuestionsDto>();
        
    }

}
