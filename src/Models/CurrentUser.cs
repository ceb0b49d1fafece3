/*
 * Holds the current user's session state: translations, app type, style theme, organization,
 * participant, team and available languages. Every property except TeamId starts with a non-null
 * default. Two derived properties pick the language and organization id to use, preferring the
 * participant's value, then the organization's, then a fixed default.
 */
using DrameMex.Mobile.Models.Api;
using DrameMex.Mobile.Utilities;
using System;
using System.Collections.Generic;

namespace DrameMex.Mobile.Models
{
    public class CurrentUser
    {
        public List<CompanionTranslationDto> Translations { get; set; } = new List<CompanionTranslationDto>();
        public AppType AppType { get; set; } = AppType.Private;
        public StyleTheme StyleTheme { get; set; } = new StyleTheme(new ColorThemeDto());
        public CompanionOrganizationDto Organization { get; set; } = new CompanionOrganizationDto();
        public ParticipantDto Participant { get; set; } = new ParticipantDto();
        public Guid? TeamId { get; set; }
        public List<int> AvailableLanguages { get; set; } = new List<int>();

        /// <summary>
        /// A positive participant LanguageID wins. Otherwise the organization's LanguageId is used,
        /// or DefaultLanguageId (1) when that is null.
        /// </summary>
        public int EffectiveLanguage
        {
            get
            {
                if (Participant.LanguageID > 0)
                {
                    return App.CurrentUser.Participant.LanguageID;
                }

                return App.CurrentUser.Organization.LanguageId ?? SharedPreferencesKeys.DefaultLanguageId;
            }
        }


        /// <summary>
        /// For example, participant OrganisationID 0 with organization ExternalId 7 gives 7, and
        /// both at 0 or below give 1.
        /// </summary>
        public int EffectiveOrganization
        {
            get
            {
                if (Participant.OrganisationID > 0)
                {
                    return Participant.OrganisationID;
                }

                if (Organization.ExternalId > 0)
                {
                    return Organization.ExternalId;
                }

                return 1;
            }
        }

        public bool IsBusy { get; set; }
    }
}
