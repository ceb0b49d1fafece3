/*
 * Holds only a questionnaire id, kept as a string.
 */
namespace DrameMex.Mobile.Models
{
    public class Payment
    {
        public string QuestionnaireId { get; set; }
    }
}
