namespace DrameMex.Mobile.Models.Api
{
    /// <summary>
    /// One text: Key is the English original, Location where it was first asked for.
    /// </summary>
    public class CompanionTranslationDto
    {
        public string Key { get; set; }
        public string Translation { get; set; }
        public string Location { get; set; }
    }
}
