/*
 * Loads the statements of a questionnaire for preview and groups them by category name for a
 * grouped list. The page data supplies the questionnaire id and the name shown.
 */
using DrameMex.Mobile.Models.Api;
using DrameMex.Mobile.Models.Navigation;
using MvvmHelpers;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace DrameMex.Mobile.ViewModels
{
    public class PreviewQuestionnaireViewModel : ShellViewModelBase
    {
        public ObservableCollection<Grouping<string, QuestionnaireStatementDto>> GroupedStatements { get; set; }
        public PreviewQuestionnaireViewModel()
        {
            Title = Translate("Preview questionnaire");            
        } 

        protected override async void OnPageEntered(object pageData)
        {
            var data = (PreviewQuestionnairePageData)pageData;
            QuestionnaireName = data.QuestionnaireName;
            var statements = await ApiService.GetPreviewQuestionnaireData(data.QuestionnaireId);

            // Groups come out in the order their category first appears. For example, statements
            // in categories A, B, A give group A with two items, then group B.
            IEnumerable<Grouping<string, QuestionnaireStatementDto>> grouped =
               from statement in statements
               group statement by statement.CategoryName into statementGroup
               select new Grouping<string, QuestionnaireStatementDto>(statementGroup.Key, statementGroup);

            // The collection is replaced as a whole, and the property has no setter notification,
            // so the change is raised by hand.
            GroupedStatements = new ObservableCollection<Grouping<string, QuestionnaireStatementDto>>(grouped);
            OnPropertyChanged(nameof(GroupedStatements));
        }
    }
}
