/*
 * Turns a four-hex-digit code into its single UTF-16 character for glyph text; blank input gets a
 * fixed fallback character.
 */
using System;
using System.Globalization;
using System.Text;
using Xamarin.Forms;

namespace DrameMex.Mobile.Utilities
{
    public class FontConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string unicode = (string)value;

            if (!unicode.HasValue())
            {
                return Char.ConvertFromUtf32(0xf05e);
            }

            // The first two digits are the high byte and the next two the low byte, and the pair
            // is decoded little-endian, so "e0a1" yields U+E0A1; input shorter than four
            // characters throws.
            byte high = System.Convert.ToByte(unicode.Substring(0, 2), 16);
            byte low = System.Convert.ToByte(unicode.Substring(2, 2), 16);

            return Encoding.Unicode.GetString(new[] { low, high });
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
