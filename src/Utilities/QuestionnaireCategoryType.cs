/*
 * Statements is 1 and OpenText 2, so the default value 0 matches no member.
 */
namespace DrameMex.Mobile.Utilities
{
    public enum QuestionnaireCategoryType
    {
        Statements = 1,
        OpenText
    }
}
