/*
 * Pairs a rater type name with one answer, both as text.
 */
namespace DrameMex.Mobile.Models.Api
{
    public class RateTypeAnswers
    {
        public string RaterType { get; set; }
        public string Answer { get; set; }
    }
}
