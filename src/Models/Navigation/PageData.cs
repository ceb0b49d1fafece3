/*
 * Holds the arguments one page passes to the next when navigating. DashboardViewModel fills
 * ResultPageData and StartQuestionnairePageData from the tapped item; there
 * StartQuestionnairePageData.Id is a questionnaire ID. OnGoingPageData carries the round DTO a
 * round page was opened with.
 */
using System.Collections.Generic;
using DrameMex.Mobile.Models.Api;

namespace DrameMex.Mobile.Models.Navigation
{
    public class RaterPageData
    {
        public QuestionnaireRoundDto OnGoingPageData { get; set; }
        public RaterDto Rater { get; set; }
    }

    public class ManageRatesPageData
    {
        public QuestionnaireRoundDto OnGoingPageData { get; set; }
        public List<RaterDto> Raters { get; set; }
    }

    public class ResultPageData
    {
        public string QuestionnaireName { get; set; }
        public int QuestionnaireRoundID { get; set; }
    }

    public class StartQuestionnairePageData
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }

    public class PreviewQuestionnairePageData
    {
        public int QuestionnaireId { get; set; }
        public string QuestionnaireName { get; set; }
    }
}
