/*
 * Pairs one open-text question with its RateTypeAnswers list, which starts empty rather than null.
 */
using System.Collections.Generic;

namespace DrameMex.Mobile.Models.Api
{
    public class OpenTextQuestionsDto
    {
        public string OpenTextQuestion { get; set; }
        public List<RateTypeAnswers> RaterTypeAnswers { get; set; } = new List<RateTypeAnswers>();
    }
}
