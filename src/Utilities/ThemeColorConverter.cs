/*
 * Converts a theme color name into a Color by reading the property of that name from
 * App.CurrentUser's StyleTheme.Colors by reflection. It is both a value converter and a markup
 * extension that returns itself.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DrameMex.Mobile.Utilities
{
    public class ThemeColorConverter : IValueConverter, IMarkupExtension
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null || value.GetType() != typeof(string))
            {
                return null;
            }

            return GetThemeColor((string)value);
        }

        private Color GetThemeColor(string themeProp)
        {
            // Read on every conversion, so later bindings pick up a changed theme; CurrentUser
            // must be set first.
            var theme = App.CurrentUser.StyleTheme.Colors;

            var prop = theme.GetType().GetProperty(themeProp);

            if (prop != null)
            {
                var result = (string)prop.GetValue(theme);

                if (result.HasValue())
                {
                    return Color.FromHex(result);
                }
            }

            // A missing property or a blank value gives red.
            return Color.Red;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
