/*
 * Pairs a statement's name with the name of its category.
 */
namespace DrameMex.Mobile.Models.Api
{
    public class QuestionnaireStatementDto
    {
        public string CategoryName { get; set; }
        public string StatementName { get; set; }
    }
}
