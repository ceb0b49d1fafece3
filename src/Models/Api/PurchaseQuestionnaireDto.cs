/*
 * Request body recording one questionnaire purchase for one participant.
 */
namespace DrameMex.Mobile.Models.Api
{
    public class PurchaseQuestionnaireDto
    {
        public int ParticipantID { get; set; }
        public int QuestionnaireID { get; set; }
    }
}
