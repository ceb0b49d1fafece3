/*
 * Lists one theme's colours as strings, one per themed element. StyleTheme turns them into
 * Xamarin.Forms colours with Color.FromHex, so each value is expected in a form it parses, such as
 * #RRGGBB or #AARRGGBB. StyleTheme exposes only some of them as Color properties. The rest stay
 * reachable as strings through its Colors property.
 */
namespace DrameMex.Mobile.Models.Api
{
    /// <summary>
    /// Theme colours as hex strings. Properties are also read by name (ThemeColorConverter,
    /// RateCategoryColor plus an index), so renaming one breaks those lookups.
    /// </summary>
    public class ColorThemeDto
    {
        public string BackgroundColor { get; set; }
        public string TextColor { get; set; }
        public string ButtonBackgroundColor { get; set; }
        public string ButtonTextColor { get; set; }
        public string CardBackgroundColor { get; set; }
        public string CardBorderColor { get; set; }
        /// <summary>
        /// StyleTheme has no Color property for this one; its constructor converts
        /// Colors.CardTextColor itself for the dashboard header and text styles.
        /// </summary>
        public string CardTextColor { get; set; }
        public string FlyoutBackgroundColor { get; set; }
        public string FlyoutMenuItemTextColor { get; set; }
        public string FlyoutMenuSeparatorColor { get; set; }
        public string FlyoutMenuItemSelectedBackgroundColor { get; set; }
        public string HeaderMenuBackgroundColor { get; set; }
        public string HeaderMenuTextColor { get; set; }
        public string HeaderMenuSubTextColor { get; set; }
        public string ListHeaderBackgroundColor { get; set; }
        public string ListHeaderTextColor { get; set; }
        public string ListItemBackgroundColor { get; set; }
        public string ProgressBarColor { get; set; }
        public string SeparatorLineColor { get; set; }
        public string ToastInfoColor { get; set; }
        public string ToastErrorColor { get; set; }
        public string ToastTextColor { get; set; }
        public string DashboardItemBackgroundColor { get; set; }
        public string DashboardItemButtonColor { get; set; }
        public string DashboardItemFinishedColor { get; set; }
        public string DashboardItemOngoingColor { get; set; }
        /// <summary>
        /// StyleTheme also uses this colour for the locked-item text style, not only for a border.
        /// </summary>
        public string DashboardItemLockedBorderColor { get; set; }
        public string ResultRaterTypeSelectBorderColor { get; set; }
        public string ResultRaterTypeSelectedTextColor { get; set; }
        public string ScoreCircleBorderColor { get; set; }
        public string ScoreCircleTextColor { get; set; }
        /// <summary>
        /// The numbered series stops at 8, so a name built from an index only finds a property for
        /// 1 to 8; index 9, for example, finds none.
        /// </summary>
        public string RateCategoryColor1 { get; set; }
        public string RateCategoryColor2 { get; set; }
        public string RateCategoryColor3 { get; set; }
        public string RateCategoryColor4 { get; set; }
        public string RateCategoryColor5 { get; set; }
        public string RateCategoryColor6 { get; set; }
        public string RateCategoryColor7 { get; set; }
        public string RateCategoryColor8 { get; set; }
    }
}
