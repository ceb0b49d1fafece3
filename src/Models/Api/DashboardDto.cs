/*
 * The dashboard's questionnaires; the list starts empty rather than null.
 */
using System.Collections.Generic;

namespace DrameMex.Mobile.Models.Api
{
    public class DashboardDto
    {
        public List<QuestionnaireDto> Questionnaires { get; set; } = new List<QuestionnaireDto>();
    }
}
