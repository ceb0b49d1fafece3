using System.Collections.Generic;

namespace DrameMex.Mobile.Models.Api
{
    /// <summary>
    /// The choice lists of the edit profile page.
    /// </summary>
    public class EditProfileSelectItemsDto
    {
        public List<SelectItemDto> Languages { get; set; } = new List<SelectItemDto>();
        public List<SelectItemDto> Genders { get; set; } = new List<SelectItemDto>();
        public List<SelectItemDto> Ages { get; set; } = new List<SelectItemDto>();
        public List<SelectItemDto> Industries { get; set; } = new List<SelectItemDto>();
        public List<SelectItemDto> Countries { get; set; } = new List<SelectItemDto>();
    }

    /// <summary>
    /// A choice; a Picker shows it through ToString, so that returns the name.
    /// </summary>
    public class SelectItemDto
    {
        public int Id { get; set; }
        public string Name { get; set; }

        public override string ToString() => Name;
    }
}
