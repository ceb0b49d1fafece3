/*
 * Draws a filled circle on a SkiaSharp canvas behind a number label, with the fill color, label
 * color and label text set through three string bindable properties. The color handlers parse hex
 * strings into BorderColor and TextColor and ask the canvas to repaint. The paint handler reads
 * BorderColor on each redraw, so the circle changes color only through that repaint.
 */
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DrameMex.Mobile.Utilities;

namespace DrameMex.Mobile.Views.Components
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CircleView : ContentView
    {
        /// <summary>
        /// A color that is null, or that HasValue rejects, leaves the previous color in place
        /// because the handler skips the update.
        /// </summary>
        public static readonly BindableProperty CircleColorProperty =
            BindableProperty.Create(nameof(CircleColor), typeof(string), typeof(CircleView), null, propertyChanged: OnCircleColorChanged);
        public static readonly BindableProperty CircleTextColorProperty =
            BindableProperty.Create(nameof(CircleTextColor), typeof(string), typeof(CircleView), null, propertyChanged: OnCircleTextColorChanged);
        public static readonly BindableProperty CircleTextProperty =
            BindableProperty.Create(nameof(CircleText), typeof(string), typeof(CircleView), null, propertyChanged: OnCircleTextChanged);


        /// <summary>
        /// Created in the constructor and hosted in the CircleCanvas element. The color handlers
        /// call InvalidateSurface on it to force a redraw.
        /// </summary>
        private SKCanvasView _circleCanvas;
        private static void OnCircleColorChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = bindable as CircleView;
            var color = newValue?.ToString();
            if (color.HasValue())
            {
                view.BorderColor = Color.FromHex(color);
                view._circleCanvas.InvalidateSurface();
            }
        }

        public string CircleColor
        {
            get => (string)GetValue(CircleColorProperty);
            set => SetValue(CircleColorProperty, value);
        }

        private static void OnCircleTextColorChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = bindable as CircleView;
            var color = newValue?.ToString();
            if (color.HasValue())
            {
                view.TextColor = Color.FromHex(color);
                view.NumberView.TextColor = view.TextColor;
                view._circleCanvas.InvalidateSurface();
            }
        }

        public string CircleTextColor
        {
            get => (string)GetValue(CircleTextColorProperty);
            set => SetValue(CircleTextColorProperty, value);
        }

        private static void OnCircleTextChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = bindable as CircleView;
            var text = newValue?.ToString();
            // The text is passed through unchanged, so a null value clears the label.
            view.NumberView.Text = text;
        }

        public string CircleText
        {
            get => (string)GetValue(CircleTextProperty);
            set => SetValue(CircleTextProperty, value);
        }

        /// <summary>
        /// These defaults apply until a color string arrives. Only BorderColor is read when
        /// painting.
        /// </summary>
        Color BorderColor { get; set; } = Color.Red;
        Color TextColor { get; set; } = Color.Yellow;

        public CircleView()
        {
            InitializeComponent();
            _circleCanvas = new SKCanvasView();
            _circleCanvas.PaintSurface += OnCanvasViewPaintSurface;
            CircleCanvas.Content = _circleCanvas;
        }

        void OnCanvasViewPaintSurface(object sender, SKPaintSurfaceEventArgs e)
        {
            SKImageInfo info = e.Info;
            SKCanvas canvas = e.Surface.Canvas;

            // Clear with no color resets the surface to transparent, so each repaint starts empty.
            canvas.Clear();

            using (SKPaint paint = new SKPaint())
            {
                paint.IsAntialias = true;
                paint.Color = this.BorderColor.ToSKColor();
                paint.Style = SKPaintStyle.Fill;

                // The radius depends only on the height, inset by 2 pixels. A 100-pixel-tall
                // surface gives 50 - 2 = 48, centered on the surface. Integer division means a
                // 101-pixel height also gives 48.
                canvas.DrawCircle(info.Rect.MidX, info.Rect.MidY, info.Height/2 - 2, paint);
            }
        }
    }
}
