/*
 * Keys for colors, styles, logos and icons, declared in alphabetical order and numbered 0 to 23.
 */
namespace DrameMex.Mobile.Utilities
{
    public enum StyleString
    {
        /// <summary>
        /// Values are implicit, so adding a key mid-list renumbers every key after it; TextColor is
        /// currently 23.
        /// </summary>
        AppLogo,
        BackgroundColor,
        ButtonStyle,
        CompanyLogo,
        DasboardLockedCellStyle,
        DasboardLockedCellTextStyle,
        DashboardListHeaderStyle,
        DashboardListLabelStyle,
        DashboardListStyle,
        DashboardRoundButtonBackground,
        DashboardRoundButtonStyle,
        EntryBackgroundColor,
        EntryStyle,
        FinishedColor,
        FlyoutBackgroundColor,
        FlyoutMenuItemStyle,
        FlyoutMenuSeparatorColor,
        Hamburger,
        IconChevronRight,
        IconLock,
        LabelStyle,
        OngoingColor,
        StandardCellBackgroundColor,
        TextColor
    }
}
