/*
 * Displays a title, a progress bar and two whole numbers, each driven by its own bindable
 * property. Each property's static change callback copies the new value straight into one named
 * child element from the XAML, so the view keeps no state beyond the property store. Callbacks
 * fire only when a value differs from the previous one, and every default is null, so an initial
 * null leaves the XAML's own content showing.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DrameMex.Mobile.Views.Components
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RoundTotalView : ContentView
    {
        /// <summary>
        /// One-way by default: values flow from the binding source into the bar, never back.
        /// </summary>
        public static readonly BindableProperty ProgressProperty =
            BindableProperty.Create(nameof(Progress),
                typeof(float?),
                typeof(RoundTotalView),
                defaultBindingMode: BindingMode.OneWay,
                propertyChanged: OnProgressChanged);

        /// <summary>
        /// ProgressBar.Progress takes a fraction from 0 to 1, so pass 0.3 rather than 30; null
        /// empties the bar.
        /// </summary>
        private static void OnProgressChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as RoundTotalView).ProgressView.Progress = (newValue as float?) ?? 0;
        }

        /// <summary>
        /// Reads the stored property value, which can differ from the bar's value, since the bar
        /// shows 0 where this holds null.
        /// </summary>
        public float? Progress
        {
            get { return (float?)GetValue(ProgressProperty); }
            set { SetValue(ProgressProperty, value); }
        }

        public static readonly BindableProperty TitleProperty =
            BindableProperty.Create(nameof(Title),
                typeof(string),
                typeof(RoundTotalView),
                defaultBindingMode: BindingMode.OneWay,
                propertyChanged: OnTitleChanged);

        /// <summary>
        /// A null title clears the label's text.
        /// </summary>
        private static void OnTitleChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as RoundTotalView).TitleText.Text = (string)newValue;
        }

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public static readonly BindableProperty CountProperty =
            BindableProperty.Create(nameof(Count),
                typeof(int?),
                typeof(RoundTotalView),
                defaultBindingMode: BindingMode.OneWay,
                propertyChanged: OnCountChanged);

        /// <summary>
        /// Formats with ToString, so 7 becomes "7" and null clears the label.
        /// </summary>
        private static void OnCountChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as RoundTotalView).CountText.Text = newValue?.ToString();
        }

        public int? Count
        {
            get { return (int?)GetValue(CountProperty); }
            set { SetValue(CountProperty, value); }
        }

        public static readonly BindableProperty TotalProperty =
            BindableProperty.Create(nameof(Total),
                typeof(int?),
                typeof(RoundTotalView),
                defaultBindingMode: BindingMode.OneWay,
                propertyChanged: OnTotalChanged);

        /// <summary>
        /// Same conversion as the count: 120 shows as "120" and null shows nothing.
        /// </summary>
        private static void OnTotalChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as RoundTotalView).TotalText.Text = newValue?.ToString();
        }

        public int? Total
        {
            get { return (int?)GetValue(TotalProperty); }
            set { SetValue(TotalProperty, value); }
        }

        public RoundTotalView()
        {
            // Creates the named children that every change callback writes to.
            InitializeComponent();
        }
    }
}
