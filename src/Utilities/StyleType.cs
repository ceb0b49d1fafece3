/*
 * Single-member enum, so Label is 0 and also the default value.
 */
namespace DrameMex.Mobile.Utilities
{
    public enum StyleType
    {
        Label
    }
}
