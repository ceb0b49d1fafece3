/*
 * A header view that shows a title, a number inside a filled circle, and a list of results. Each
 * bindable property's change callback writes the new value straight into a named element from the
 * XAML. The circle is drawn with SkiaSharp on a canvas the constructor creates. Its fill colour is
 * looked up by reflection on the current user's theme colours, using a property name built from
 * TitleNumber, with red as the fallback.
 */
using DrameMex.Mobile.Models.Api;
using DrameMex.Mobile.Utilities;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;
using Xamarin.Forms.Xaml;

namespace DrameMex.Mobile.Views.Components
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SummaryAccordion : ContentView
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(
			propertyName: "Title",
			returnType: typeof(string),
			declaringType: typeof(SummaryAccordion),
			defaultValue: default(string),
            defaultBindingMode: BindingMode.OneWay,
			propertyChanged: OnTitleChanged);

		private static void OnTitleChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var accordion = bindable as SummaryAccordion;

            accordion.TitleText.Text = (string)newValue;
		}

		public string Title

        {
			get => (string)GetValue(TitleProperty);
			set => SetValue(TitleProperty, value);
		}

        public static readonly BindableProperty TitleNumberProperty = BindableProperty.Create(
			propertyName: "TitleNumber",
			returnType: typeof(int),
			declaringType: typeof(SummaryAccordion),
			defaultValue: null,
			defaultBindingMode: BindingMode.OneWay,
			propertyChanged: OnTitleNumberChanged);

		private static void OnTitleNumberChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var accordion = bindable as SummaryAccordion;

            // The null-conditional call leaves the label text null rather than throwing when the
            // new value is null.
            accordion.NumberText.Text = newValue?.ToString();
            // Forces a repaint so DrawCircle runs again and picks the colour for the new number.
            accordion._circleCanvas.InvalidateSurface();
        }

        public int TitleNumber
        {
            get => (int)GetValue(TitleNumberProperty);
            set => SetValue(TitleNumberProperty, value);
        }

        public static readonly BindableProperty ResultsProperty = BindableProperty.Create(
			propertyName: "Results",
			returnType: typeof(List<QuestionnaireRoundDetailResultDto>),
			declaringType: typeof(SummaryAccordion),
			defaultValue: null,
			defaultBindingMode: BindingMode.OneWay,
			propertyChanged: OnResultsChanged);

		private static void OnResultsChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var accordion = bindable as SummaryAccordion;

            // SummaryView builds its children from this list through BindableLayout rather than
            // through a XAML binding.
            accordion.SummaryView.SetValue(BindableLayout.ItemsSourceProperty, newValue);
        }

        public List<QuestionnaireRoundDetailResultDto> Results
        {
            get => (List<QuestionnaireRoundDetailResultDto>)GetValue(ResultsProperty);
            set => SetValue(ResultsProperty, value);
        }

        private SKCanvasView _circleCanvas;

		public SummaryAccordion()
		{
			InitializeComponent();

            // The canvas is created after InitializeComponent, because CircleView comes from the
            // XAML and only exists once that call has run.
            _circleCanvas = new SKCanvasView();
            _circleCanvas.PaintSurface += OnCanvasViewPaintSurface;

            this.CircleView.Content = _circleCanvas;
		}

        void OnCanvasViewPaintSurface(object sender, SKPaintSurfaceEventArgs e)
        {
            var info = e.Info;
            var canvas = e.Surface.Canvas;

            // Clearing first stops the previous frame's circle from showing under the newly drawn
            // one.
            canvas.Clear();

            DrawCircle(info, canvas);
        }

        void DrawCircle(SKImageInfo info, SKCanvas canvas)
        {
            using (var paint = new SKPaint())
            {
                paint.IsAntialias = true;
                // The colour is read on each repaint, and OnTitleNumberChanged repaints, so a new
                // number recolours the circle.
                paint.Color = GetCircleColor().ToSKColor();
                paint.Style = SKPaintStyle.Fill;

                // The circle is centred with a radius of half the surface width, so a 40x40
                // surface gives centre (20,20) and radius 20. On a surface wider than it is tall,
                // the top and bottom of the circle are cut off.
                canvas.DrawCircle(info.Rect.MidX, info.Rect.MidY, info.Width / 2, paint);
            }
        }

        private Color GetCircleColor()
        {
            var colorTheme = App.CurrentUser.StyleTheme.Colors;

            // The property name comes from the current number, so TitleNumber 3 looks up
            // RateCategoryColor3 on the theme colours.
            var prop = colorTheme.GetType().GetProperty($"RateCategoryColor{TitleNumber}");

            // When the theme has no property for this number, the code falls through to red.
            if(prop != null)
            {
                var color = (string)prop.GetValue(colorTheme);

                // A missing or empty colour string also falls back to red. FromHex accepts strings
                // such as "#FF8800".
                if (color.HasValue())
                {
                    return Color.FromHex(color);
                }
            }

            return Color.Red;
        }
	}
}
