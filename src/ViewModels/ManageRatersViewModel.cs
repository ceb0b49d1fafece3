/*
 * Lists the raters of an ongoing questionnaire grouped by rater type and opens the edit page for
 * the one tapped. OnPageEntered must run first: it keeps the page data, sets the questionnaire
 * name and builds the list that OnUpdateRater later searches.
 */
using System.Collections.Generic;
using System.Linq;
using DrameMex.Mobile.Models;
using DrameMex.Mobile.Models.Api;
using DrameMex.Mobile.Models.Navigation;
using DrameMex.Mobile.Views.Pages;

namespace DrameMex.Mobile.ViewModels
{
    public class ManageRatersViewModel : ShellViewModelBase
    {
        private ManageRatesPageData _pageData;
        public RaterListItem SelectedRater
        {
            // The getter always returns null, so selection acts only as a trigger: any non-null
            // item set by the list goes to OnUpdateRater.
            get => null;
            set
            {
                //selected we should continue to manage rater page
                if (value != null)
                {
                    OnUpdateRater(value);
                }
            }
        }

        public List<IGrouping<string, RaterListItem>> Raters { get; set; }

        public ManageRatersViewModel()
        {
            Title = Translate("Manage raters");
        }

        protected override void OnPageEntered(object pageData)
        {
            _pageData = (ManageRatesPageData)pageData;
            QuestionnaireName = _pageData.OnGoingPageData.Description;
            // IDs are cast to enums and shown by name; an ID with no enum member shows as its
            // number. Groups are keyed by that type name.
            Raters = _pageData.Raters.Select(x => new RaterListItem
            {
                Email = x.Email,
                FullName = x.FirstName + " " + x.LastName,
                InvitationDate = x.InvitationDate,
                Language = ((Utilities.Language) x.LanguageID).ToString(),
                RaterID = x.RaterID,
                RaterType = ((Utilities.RaterTypes) x.RaterTypeID).ToString()
            }).GroupBy(x => x.RaterType).ToList();
            
            // Raters is a plain auto-property, so the list refreshes only because of this explicit
            // notification.
            OnPropertyChanged(nameof(Raters));
        }

        private async void OnUpdateRater(RaterListItem rater)
        {
            // The rater is found again by RaterID in the original data, so the edit page gets the
            // full record; with duplicate IDs the first match is used.
            var pageData = new RaterPageData
            {
                OnGoingPageData = _pageData.OnGoingPageData,
                Rater = _pageData.Raters.First(x => x.RaterID == rater.RaterID)
            };

            await GotoPage<AddOrUpdateRaterPage>(pageData);
        }
    }
}
