/*
 * Answer options numbered 7 through 13, ending with NotApplicable as 13.
 */
namespace DrameMex.Mobile.Utilities
{
    public enum StatementOptionIds
    {
        Ineffective = 7,
        NotVeryEffective,
        FarlyEffective,
        Effective,
        VeryEffective,
        ExtremelyEffective,
        NotApplicable
    }
}
