/*
 * Picks the dashboard template for each questionnaire. A purchased one gets StandardTemplate, and
 * anything else, including null, gets LockedTemplate. Both templates are assigned from outside.
 */
using DrameMex.Mobile.Models.Api;
using Xamarin.Forms;

namespace DrameMex.Mobile.Helpers
{
    public class DashboardTemplateSelector : DataTemplateSelector
    {
        public DataTemplate StandardTemplate { get; set; }
        public DataTemplate LockedTemplate { get; set; }
        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // A null item passes this cast, but an item of another type throws
            // InvalidCastException.
            var questionnaire = (QuestionnaireDto)item;

            if (questionnaire == null)
                return LockedTemplate;

            return questionnaire.IsPurchased
                ? StandardTemplate
                : LockedTemplate;
        }
    }
}
