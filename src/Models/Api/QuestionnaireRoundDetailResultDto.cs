/*
 * Holds one statement's average scores split by rater group: manager, colleague, customer,
 * subordinate and self.
 */
namespace DrameMex.Mobile.Models.Api
{
    public class QuestionnaireRoundDetailResultDto
    {
        public string StatementName { get; set; }
        public double ManagerAverage { get; set; }
        public double ColleagueAverage { get; set; }
        public double CustomerAverage { get; set; }
        public double SubordinateAverage { get; set; }
        public double SelfAverage { get; set; }
    }
}
