/*
 * Two-value enum where Corporate is 0, so default(AppType) is Corporate.
 */
namespace DrameMex.Mobile.Utilities
{
    public enum AppType
    {
        Corporate,
        Private
    }
}
