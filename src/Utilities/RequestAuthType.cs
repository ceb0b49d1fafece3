/*
 * Four request auth modes, with Auth as 0 through LinkedIn as 3.
 */
namespace DrameMex.Mobile.Utilities
{
    public enum RequestAuthType
    {
        Auth,
        PreAuth,
        PreAuthParticipant,
        LinkedIn
    }
}
