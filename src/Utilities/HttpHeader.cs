/*
 * Four header keys numbered 0 to 3, starting from AuthHeader.
 */
namespace DrameMex.Mobile.Utilities
{
    public enum HttpHeader
    {
        AuthHeader,
        DeviceInfo,
        Email,
        UserName
    }
}
