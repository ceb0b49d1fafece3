/*
 * Keys for UI strings numbered 0 to 16 by declaration order, so inserting a member shifts every
 * later value.
 */
namespace DrameMex.Mobile.Utilities
{
    public enum LanguageString
    {
        Corporate,
        CreateAccount,
        Dashboard,
        DaysLeft,
        EditProfile,
        Finished,
        LinkedIn,
        LoadingText,
        LogIn,
        LogOut,
        NeedHelp,
        Ongoing,
        Password,
        Private,
        ResetPassword,
        Username,
        StartNewRound
    }
}
