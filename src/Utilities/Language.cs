/*
 * Numbers languages, with the Language member itself as 0 and English as 1.
 */
namespace DrameMex.Mobile.Utilities
{
    public enum Language
    {
        Language,
        English,
        /// <summary>
        /// Swedish is set to 4, skipping 2 and 3, so Danish is 5 and Italian 13.
        /// </summary>
        Swedish = 4,
        Danish,
        Finnish,
        Norwegian,
        Dutch,
        French,
        Spanish,
        Russian,
        German,
        Italian
    }
}
