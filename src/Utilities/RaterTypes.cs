/*
 * Rater kinds numbered 1 for Colleague to 5 for Contacts; 0 names none.
 */
namespace DrameMex.Mobile.Utilities
{
    public enum RaterTypes
    {
        Colleague = 1,
        Subordinate,
        Self,
        Manager,
        Contacts
    }
}
