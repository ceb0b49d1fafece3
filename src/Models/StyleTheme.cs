/*
 * Turns the theme's hex strings into Xamarin.Forms values in two ways. The Color properties
 * convert on every read, so they follow whatever the Colors object holds at that moment. The
 * Styles are built once in the constructor from the colours of that moment and keep those values
 * afterwards. Each Style holds two setters for one control type, and label styles pair a text
 * colour with a font size. Every image except Logo loads the same embedded placeholder picture,
 * each as its own ImageSource.
 */
using DrameMex.Mobile.Models.Api;
using DrameMex.Mobile.Utilities;
using System;
using System.Reflection;
using Xamarin.Forms;

namespace DrameMex.Mobile.Models
{
    /// <summary>
    /// Colours, styles and images that the pages bind through Theme, built from a colour theme. An
    /// empty hex value gives the platform default colour.
    /// </summary>
    public class StyleTheme
    {
        /// <summary>
        /// An embedded resource name: the default namespace, folder and file name joined with dots,
        /// so moving or renaming the image changes this string.
        /// </summary>
        private const string PlaceholderImage = "DrameMex.Mobile.Images.logoTransparent.png";

        public StyleTheme(ColorThemeDto colors)
        {
            // A null theme becomes an empty DTO, so the reads below always have an object to read
            // from.
            Colors = colors ?? new ColorThemeDto();

            // The styles must be built after Colors is set, because every colour property used
            // here reads Colors.
            ButtonStyle = CreateStyle<Button>(Button.BackgroundColorProperty, ButtonBackgroundColor, Button.TextColorProperty, ButtonTextColor);
            EntryStyle = CreateStyle<Entry>(Entry.BackgroundColorProperty, CardBackgroundColor, Entry.TextColorProperty, TextColor);
            // The Picker uses TextColor for both its title and its selected text.
            PickerStyle = CreateStyle<Picker>(Picker.TitleColorProperty, TextColor, Picker.TextColorProperty, TextColor);
            LabelStyle = CreateLabelStyle(TextColor, 16);
            SmallLabelStyle = CreateLabelStyle(TextColor, 14);
            MiniLabelStyle = CreateLabelStyle(TextColor, 10);
            ListItemStyle = CreateLabelStyle(TextColor, 16);
            FlyoutMenuItemStyle = CreateLabelStyle(FlyoutMenuItemTextColor, 16);
            DashboardItemButtonStyle = CreateLabelStyle(ButtonTextColor, 18);
            // CardTextColor has no Color property in this class, so it is converted here directly.
            DashboardItemHeaderStyle = CreateLabelStyle(ToColor(Colors.CardTextColor), 20);
            DashboardItemLabelStyle = CreateLabelStyle(ButtonTextColor, 12);
            DashboardItemLockedTextStyle = CreateLabelStyle(DashboardItemLockedBorderColor, 20);
            DashboardItemTextStyle = CreateLabelStyle(ToColor(Colors.CardTextColor), 14);
        }

        public ColorThemeDto Colors { get; }

        #region Images

        /// <summary>
        /// Logo is the only image with a setter; it starts null until something assigns it.
        /// </summary>
        public ImageSource Logo { get; set; }
        /// <summary>
        /// Each of these calls Placeholder separately, so they are distinct ImageSource objects
        /// showing the same picture.
        /// </summary>
        public ImageSource AppLogo { get; } = Placeholder();
        public ImageSource IntroImage1 { get; } = Placeholder();
        public ImageSource IntroImage2 { get; } = Placeholder();
        public ImageSource IconArrowLeftWhite { get; } = Placeholder();
        public ImageSource EmptyIcon { get; } = Placeholder();

        #endregion Images

        #region Colors

        /// <summary>
        /// Computed on each read and not cached. StyleTheme raises no change notification, so a
        /// binding sees a changed Colors value only when it reads the property again.
        /// </summary>
        public Color BackgroundColor => ToColor(Colors.BackgroundColor);
        public Color TextColor => ToColor(Colors.TextColor);
        public Color ButtonBackgroundColor => ToColor(Colors.ButtonBackgroundColor);
        public Color ButtonTextColor => ToColor(Colors.ButtonTextColor);
        public Color CardBackgroundColor => ToColor(Colors.CardBackgroundColor);
        public Color CardBorderColor => ToColor(Colors.CardBorderColor);
        public Color FlyoutBackgroundColor => ToColor(Colors.FlyoutBackgroundColor);
        public Color FlyoutMenuItemTextColor => ToColor(Colors.FlyoutMenuItemTextColor);
        public Color FlyoutMenuSeparatorColor => ToColor(Colors.FlyoutMenuSeparatorColor);
        public Color HeaderMenuBackgroundColor => ToColor(Colors.HeaderMenuBackgroundColor);
        public Color HeaderMenuTextColor => ToColor(Colors.HeaderMenuTextColor);
        public Color HeaderMenuSubTextColor => ToColor(Colors.HeaderMenuSubTextColor);
        public Color ListHeaderBackgroundColor => ToColor(Colors.ListHeaderBackgroundColor);
        public Color ListHeaderTextColor => ToColor(Colors.ListHeaderTextColor);
        public Color ProgressBarColor => ToColor(Colors.ProgressBarColor);
        public Color ToastInfoColor => ToColor(Colors.ToastInfoColor);
        public Color DashboardItemBackgroundColor => ToColor(Colors.DashboardItemBackgroundColor);
        public Color DashboardItemButtonColor => ToColor(Colors.DashboardItemButtonColor);
        public Color DashboardItemFinishedColor => ToColor(Colors.DashboardItemFinishedColor);
        public Color DashboardItemOngoingColor => ToColor(Colors.DashboardItemOngoingColor);
        public Color DashboardItemLockedBorderColor => ToColor(Colors.DashboardItemLockedBorderColor);

        #endregion Colors

        #region Styles

        public Style ButtonStyle { get; }
        public Style EntryStyle { get; }
        public Style PickerStyle { get; }
        public Style LabelStyle { get; }
        public Style SmallLabelStyle { get; }
        public Style MiniLabelStyle { get; }
        public Style ListItemStyle { get; }
        public Style FlyoutMenuItemStyle { get; }
        public Style DashboardItemButtonStyle { get; }
        public Style DashboardItemHeaderStyle { get; }
        public Style DashboardItemLabelStyle { get; }
        public Style DashboardItemLockedTextStyle { get; }
        public Style DashboardItemTextStyle { get; }

        #endregion Styles

        private static Color ToColor(string hex)
        {
            // For example, "#FF0000" gives red. Color.Default leaves the control with its own
            // platform colour.
            return hex.HasValue() ? Color.FromHex(hex) : Color.Default;
        }

        private static ImageSource Placeholder()
        {
            // Resolves the name in the assembly that contains StyleTheme, so the picture must be
            // embedded in that assembly.
            return ImageSource.FromResource(PlaceholderImage, typeof(StyleTheme).GetTypeInfo().Assembly);
        }

        /// <summary>
        /// Builds a Style targeting T with exactly two setters; every style in this class is made
        /// through this method.
        /// </summary>
        private static Style CreateStyle<T>(BindableProperty first, object firstValue, BindableProperty second, object secondValue)
        {
            return new Style(typeof(T))
            {
                Setters =
                {
                    new Setter { Property = first, Value = firstValue },
                    new Setter { Property = second, Value = secondValue }
                }
            };
        }

        /// <summary>
        /// fontSize is typed double to match Label.FontSize, so callers' int literals such as 16
        /// are converted at the call site before being boxed into the setter.
        /// </summary>
        private static Style CreateLabelStyle(Color textColor, double fontSize)
        {
            return CreateStyle<Label>(Label.TextColorProperty, textColor, Label.FontSizeProperty, fontSize);
        }
    }
}
