using System;
using System.Collections.Generic;

namespace DrameMex.Mobile.Models.Api
{
    /// <summary>
    /// The organisation and team a participant belongs to, with its seat counts and menu links.
    /// </summary>
    public class CompanionOrganizationDto
    {
        public string Name { get; set; }
        public string TeamName { get; set; }
        public Guid TeamId { get; set; }
        public int ExternalId { get; set; }
        public int? LanguageId { get; set; }
        public int MaxNumberOfParticipants { get; set; }
        public int CurrentNumberOfParticipants { get; set; }
        public int DaysToClose { get; set; }
        public List<OrganizationLinkDto> Links { get; set; } = new List<OrganizationLinkDto>();
    }

    public class OrganizationLinkDto
    {
        public string Name { get; set; }
        public string Url { get; set; }
    }
}
