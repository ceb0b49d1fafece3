/*
 * Scales design sizes to the current screen for XAML markup extensions and for code. Every number
 * ends in SizeConverter, which scales by DisplayInfo, so MainPageOnSizeChanged must have stored
 * the display before any value is computed. GetBindingValue picks the markup value for the
 * platform and the target property's type, and the private GetSize converts it by input type and
 * axis. Failures at any level yield null, zero or the property default instead of throwing.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DrameMex.Mobile.Utilities
{
    public class SizeHelper
    {
        /// <summary>
        /// Read by SizeConverter on every conversion and refreshed each time the main page size
        /// changes.
        /// </summary>
        public static DisplayInfo DisplayInfo { get; set; }

        public static void MainPageOnSizeChanged(object sender, EventArgs e)
        {
            DisplayInfo = Xamarin.Essentials.DeviceDisplay.MainDisplayInfo;
        }

        internal static object GetBindingValue(IServiceProvider serviceProvider, object value, object android, object ios, bool? isHeight)
        {
            try
            {
                IProvideValueTarget provideValueTarget =
                    (IProvideValueTarget)serviceProvider.GetService(typeof(IProvideValueTarget));

                // The type of the property's default value stands for the target type; a property
                // with a null default throws here, and the catch then returns 0.
                Type targetType = (provideValueTarget.TargetProperty as BindableProperty).DefaultValue.GetType();

                if (value != null)
                {
                    return GetSize(value, targetType, isHeight, CultureInfo.CurrentUICulture);
                }

                // With no Value, Android and iOS use their own setting. On those platforms a
                // missing setting leaves the property's default, and any other platform gets 0.
                switch (Device.RuntimePlatform)
                {
                    case Device.Android:
                        if (android != null)
                            return GetSize(android, targetType, isHeight, CultureInfo.CurrentUICulture);
                        break;
                    case Device.iOS:
                        if (ios != null)
                            return GetSize(ios, targetType, isHeight, CultureInfo.CurrentUICulture);
                        break;
                    default:
                        return GetSize(0.0f);
                }

                return (provideValueTarget.TargetProperty as BindableProperty).DefaultValue;
            }
            catch
            {
                return GetSize(0.0f);
            }
        }

        public static float GetSize(float size)
        {
            return (float)GetSize((double)size);
        }
        
        /// <summary>
        /// Scaled as a height: with Density 2 and display Width 720, 10 becomes 10 × 3.5 / 2 × 720
        /// / 1440 = 8.75.
        /// </summary>
        public static double GetSize(double size)
        {
            return SizeConverter(new Size(0.0d, size)).Height;
        }

        /// <summary>
        /// Only int, double, string and Size inputs convert, and the scaled number is converted
        /// back to T. Anything else, float included, is logged and returns default(T).
        /// </summary>
        public static T GetHeightSize<T>(T size)
        {
            try
            {
                return (T)Convert.ChangeType(GetSize(size, typeof(T), true, CultureInfo.CurrentUICulture), typeof(T), CultureInfo.CurrentUICulture);
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }

            return default;
        }

        /// <summary>
        /// Same as GetHeightSize but scaled along the width, so only int, double, string and Size
        /// inputs convert.
        /// </summary>
        public static T GetWidthSize<T>(T size)
        {

            try
            {
                return (T)Convert.ChangeType(GetSize(size, typeof(T), false, CultureInfo.CurrentUICulture), typeof(T), CultureInfo.CurrentUICulture);
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }

            return default;
        }

        /// <summary>
        /// Dispatches by input type. Ints and doubles need an axis, strings are read by target type
        /// or by axis, and a Size scales both sides. Anything else, including a number with no
        /// axis, returns null.
        /// </summary>
        private static object GetSize(object value, Type targetType, bool? isHeight, CultureInfo culture)
        {
            try
            {
                if (value == null)
                {
                    return null;
                }

                if (isHeight != null && value is int)
                {
                    var size = (int)value;

                    // The number goes into the chosen side of a Size so that SizeConverter applies
                    // that axis's factor.
                    var converted = (bool)isHeight ? new Size(0, size) : new Size(size, 0);

                    return (bool)isHeight ? SizeConverter(converted).Height : SizeConverter(converted).Width;
                }

                if (isHeight != null && value is double)
                {
                    var size = (double)value;

                    var converted = (bool)isHeight ? new Size(0, size) : new Size(size, 0);

                    return (bool)isHeight ? SizeConverter(converted).Height : SizeConverter(converted).Width;
                }

                if (value is string str)
                {
                    if (isHeight == null)
                    {
                        // A Thickness string is either four ints "l,t,r,b", where left and right
                        // scale as widths and top and bottom as heights, or a single int used for
                        // all four sides; other forms fall through to the number parse.
                        if (targetType == typeof(Thickness))
                        {
                            var match = Regex.Match(str, @"^([-]*\d+),([-]*\d+),([-]*\d+),([-]*\d+)$");

                            if (match.Success)
                            {
                                var first = SizeConverter(new Size(int.Parse(match.Groups[1].Value), int.Parse(match.Groups[2].Value)));
                                var second = SizeConverter(new Size(int.Parse(match.Groups[3].Value), int.Parse(match.Groups[4].Value)));

                                return new Thickness(first.Width, first.Height, second.Width, second.Height);
                            }

                            match = Regex.Match(str, @"^([-]*\d+)$");

                            if (match.Success)
                            {
                                var first = SizeConverter(new Size(int.Parse(match.Groups[1].Value), int.Parse(match.Groups[1].Value)));

                                return new Thickness(first.Width, first.Height, first.Width, first.Height);
                            }
                        }

                        // Markup numbers use a dot whatever the culture, so they are parsed
                        // invariantly and scaled as a height. Returned as string, float or double
                        // to match the target.
                        if (double.TryParse(str, NumberStyles.Float, CultureInfo.InvariantCulture, out var size))
                        {
                            var s = new Size(0, size);

                            if (targetType == typeof(string))
                            {
                                return SizeConverter(s).Height.ToString(culture);
                            }

                            if (targetType == typeof(float))
                            {
                                return (float)SizeConverter(s).Height;
                            }

                            return SizeConverter(s).Height;
                        }
                    }

                    // Axis-specific strings are parsed the same invariant way; a GridLength target
                    // gets an absolute length of the scaled value.
                    if (isHeight != null && double.TryParse(str, NumberStyles.Float, CultureInfo.InvariantCulture, out var parsed))
                    {
                        var s = (bool)isHeight ? new Size(0, parsed) : new Size(parsed, 0);

                        if (targetType == typeof(GridLength))
                        {
                            return new GridLength((bool)isHeight ? SizeConverter(s).Height : SizeConverter(s).Width);
                        }

                        return (bool)isHeight ? SizeConverter(s).Height : SizeConverter(s).Width;
                    }
                }

                // A Size scales its width and height, each by its own factor.
                if (value is Size)
                {
                    var size = (Size)value;

                    return SizeConverter(size);
                }

            }
            catch
            {
                // Parse or conversion errors end as null, which GetBindingValue returns as the
                // property value.
                return null;
            }

            return null;
        }

        /// <summary>
        /// Each side is multiplied by 3.5 and divided by Density. The height is then multiplied by
        /// display Width / 1440 and the width by display Height / 3040, and both are rounded to two
        /// decimals.
        /// </summary>
        private static Size SizeConverter(Size size)
        {
            try
            {
                var height = (size.Height * 3.5) / DisplayInfo.Density;
                var width = (size.Width * 3.5) / DisplayInfo.Density;

                return new Size()
                {
                    Height = Math.Round(height * (DisplayInfo.Width / 1440), 2),
                    Width = Math.Round(width * (DisplayInfo.Height / 3040), 2)
                };
            }
            catch
            {
                // Any error returns an empty Size, so the caller sees 0 on both sides.
                return new Size();
            }
        }
    }
}
