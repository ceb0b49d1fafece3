namespace DrameMex.Mobile.Models.Api
{
    /// <summary>
    /// A team's theme as the server stores it: a ColorThemeDto serialized to JSON.
    /// </summary>
    public class ColorThemeJsonDto
    {
        public string JsonData { get; set; }
    }
}
