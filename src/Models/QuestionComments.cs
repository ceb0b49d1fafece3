/*
 * Pairs a question's text with its comments, grouped into AnswerGroup entries by rater type.
 */
using DrameMex.Mobile.ViewModels;
using System.Collections.Generic;

namespace DrameMex.Mobile.Models
{
    public class QuestionComments : ViewModelBase
    {
        public string Question { get; set; }

        public List<AnswerGroup> Answers { get; set; }
    }
}
