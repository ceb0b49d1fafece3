/*
 * Describes one questionnaire round: the questionnaire and organisation it belongs to, its start
 * and last submission dates, and its description and instruction text.
 */
using System;

namespace DrameMex.Mobile.Models.Api
{
    public class QuestionnaireRoundDto
    {
        public int QuestionnaireRoundID { get; set; }
        public int QuestionnaireID { get; set; }
        public DateTime StartDate { get; set; }
        public string Description { get; set; }
        public string QuestionnaireRoundInstruction { get; set; }

        public DateTime LastSubmissionDate { get; set; }
        public int OrganisationID { get; set; }
    }
}
