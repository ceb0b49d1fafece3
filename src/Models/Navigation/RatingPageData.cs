using DrameMex.Mobile.Models.Api;

namespace DrameMex.Mobile.Models.Navigation
{
    /// <summary>
    /// What the rate page needs; a null RaterId means the participant rates themselves.
    /// </summary>
    public class RatingPageData
    {
        public int? RaterId { get; set; }
        public int QuestionnaireId { get; set; }
        public int QuestionnaireRoundId { get; set; }
        public int ParticipantId { get; set; }
        public int LanguageId { get; set; }
        public string ParticipantName { get; set; }
        public string RaterName { get; set; }
        public QuestionnaireRoundDto OnGoingPageData { get; set; }
    }
}
