/*
 * Holds the comment texts collected under one rater type, and QuestionComments keeps a list of
 * these for each question.
 */
using DrameMex.Mobile.ViewModels;
using System.Collections.Generic;

namespace DrameMex.Mobile.Models
{
    public class AnswerGroup : ViewModelBase
    {
        public string RaterType { get; set; }
        public List<string> Comments { get; set; }
    }
}
