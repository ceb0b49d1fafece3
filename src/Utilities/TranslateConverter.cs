/*
 * Translates a string key through LanguageService in bindings. As a markup extension it returns
 * itself, so it can be written inline in XAML, and ConvertBack passes values through untouched.
 */
using DrameMex.Mobile.Services;
using System;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DrameMex.Mobile.Utilities
{
    public class TranslateConverter : IValueConverter, IMarkupExtension
    {
        private LanguageService _languageService;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null || value.GetType() != typeof(string))
            {
                return null;
            }

            // The service is resolved on first use and kept; non-string values return null before
            // any lookup.
            _languageService ??= DependencyService.Get<LanguageService>();

            return _languageService.Translate((string)value);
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
