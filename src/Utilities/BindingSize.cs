/*
 * XAML markup extensions that size a property for the current screen. Each passes its Value,
 * Android and iOS settings to SizeHelper.GetBindingValue, and they differ only in the axis flag:
 * null for general values such as Thickness or plain numbers, true for heights and false for
 * widths.
 */
using System;
using Xamarin.Forms.Xaml;

namespace DrameMex.Mobile.Utilities
{
    public class BindingSize : IMarkupExtension
    {
        public object Android { get; set; }
        public object iOS { get; set; }
        public object Value { get; set; }

        /// <summary>
        /// A set Value takes priority over the platform-specific ones.
        /// </summary>
        public object ProvideValue(IServiceProvider serviceProvider)
        {
            return SizeHelper.GetBindingValue(serviceProvider, Value, Android, iOS, null);
        }
    }

    public class BindingSizeHeight : IMarkupExtension
    {
        public object Android { get; set; }
        public object iOS { get; set; }
        public object Value { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            return SizeHelper.GetBindingValue(serviceProvider, Value, Android, iOS, true);
        }
    }

    public class BindingSizeWidth : IMarkupExtension
    {
        public object Android { get; set; }
        public object iOS { get; set; }
        public object Value { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            return SizeHelper.GetBindingValue(serviceProvider, Value, Android, iOS, false);
        }
    }
}
