/*
 * Picks a font resource from a dash-separated style string. The part after the first dash selects
 * a style, and blank input, input without a dash, or an unknown code falls back to the solid font
 * from Default.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace DrameMex.Mobile.Utilities
{
    public class FontFamilyConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!((string)value).HasValue())
            {
                return Default();
            }

            // Only parts[1] matters, case-insensitively: "x-L-y" selects the light font, and any
            // later parts are ignored.
            string[] parts = ((string)value).Split('-');

            if (parts.Length == 1)
            {               
                return Default();
            }

            var fontType = parts[1];

            switch (fontType.ToLower())
            {
                case "r":
                    return Application.Current.Resources["FontAwesomeProRegular"];

                case "l":
                    return Application.Current.Resources["FontAwesomeProLight"];

                case "d":
                    return Application.Current.Resources["FontAwesomeProDuotone"];

                case "b":
                    return Application.Current.Resources["FontAwesomeProBrands"];

                default:
                    break;
            }

            return Default();
        }

        /// <summary>
        /// Looks the key up in Application.Current.Resources at call time, so the resource must
        /// exist when conversion runs.
        /// </summary>
        public object Default()
        {
            return Application.Current.Resources["FontAwesomeProSolid"];
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
