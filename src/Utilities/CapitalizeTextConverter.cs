/*
 * Value converter that upper-cases strings in both directions with the current culture's rules,
 * ignoring the culture argument it is given.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace DrameMex.Mobile.Utilities
{
    public class CapitalizeTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Capitalize(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Capitalize(value);
        }

        private object Capitalize(object value)
        {
            // Null, non-string, blank and whitespace-only values come back unchanged.
            if (value == null || value is not string || string.IsNullOrWhiteSpace(value.ToString()))
            {
                return value;
            }

            return value.ToString().ToUpper();
        }
    }
}
