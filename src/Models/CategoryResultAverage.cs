/*
 * Pairs a numbered, named category with a list of questionnaire round detail result records, kept
 * as its Averages.
 */
using DrameMex.Mobile.ViewModels;
using DrameMex.Mobile.Models.Api;
using System.Collections.Generic;

namespace DrameMex.Mobile.Models
{
    public class CategoryResultAverage : ViewModelBase
    {
        public int Number { get; set; }
        public string Name { get; set; }
        public List<QuestionnaireRoundDetailResultDto> Averages { get; set; }
    }
}
