/*
 * One category of a round's form: title, type ID, statements and answer-option lists keyed by
 * integer.
 */
using System.Collections.Generic;

namespace DrameMex.Mobile.Models.Api
{
    public class RaterRoundDto
    {
        public string CategoryTitle { get; set; }
        public Dictionary<int,string> Statements { get; set; }
        public Dictionary<int, List<string>> AnswerOptions { get; set; }
        public int CategoryTypeId { get; set; }

    }
}
