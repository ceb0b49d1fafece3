/*
 * Pairs a questionnaire's name with its list of RaterRoundDto categories.
 */
using System.Collections.Generic;

namespace DrameMex.Mobile.Models.Api
{
    public class RoundDto
    {
        public string QuestionnaireName { get; set; }
        public List<RaterRoundDto> Categories { get; set; }
    }
}
