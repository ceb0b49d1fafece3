/*
 * Holds one rater's answer to one statement as IDs, with optional free text.
 */
namespace DrameMex.Mobile.Models.Api
{
    public class RateAnswerDto
    {
        public int RaterID { get; set; }
        public int StatementOptionID { get; set; }
        public int StatementID { get; set; }
        public int OptionTypeID { get; set; }
        public int CatergoryTypeId { get; set; }
        public string OpenTextAnswer { get; set; }
    }
}
