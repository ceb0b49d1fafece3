/*
 * Draws a thin horizontal line on a SkiaSharp canvas that is placed inside the XAML-defined
 * LineView container. Setting LineColor stores the color in a field and asks the canvas to
 * repaint, and the paint handler draws the line using that stored color.
 */
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DrameMex.Mobile.Views.Components
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ThinSeparator: ContentView
    {
        SKCanvasView _lineView;
        public static readonly BindableProperty LineColorProperty = BindableProperty.Create(propertyName: "LineColor", returnType: typeof(Color), declaringType: typeof(ThinSeparator), defaultValue: null, defaultBindingMode: BindingMode.OneWay, propertyChanged: OnLineColorChanged);

        private static void OnLineColorChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var separator = bindable as ThinSeparator;
            // The paint handler reads this field, not the bindable property, so it must be kept in
            // sync here.
            separator._lineColor = newValue != null ? (Color)newValue : Color.Red;
            // Invalidating makes the canvas raise PaintSurface again, so the new color appears.
            separator._lineView.InvalidateSurface();
        }
        /// <summary>
        /// Red is used until LineColor is first set.
        /// </summary>
        Color _lineColor = Color.Red;
        public Color LineColor
        {
            get => (Color)GetValue(LineColorProperty);
            set => SetValue(LineColorProperty, value);
        }

        public ThinSeparator()
        {
            InitializeComponent();
            _lineView = new SKCanvasView();
            _lineView.PaintSurface += OnCanvasViewPaintSurface;
            // LineView comes from the XAML, so InitializeComponent must run before this line.
            LineView.Content = _lineView;
        }

        void OnCanvasViewPaintSurface(object sender, SKPaintSurfaceEventArgs e)
        {
            SKImageInfo info = e.Info;
            SKCanvas canvas = e.Surface.Canvas;

            // With no argument, Clear fills the canvas with transparent, so only the line covers
            // the background.
            canvas.Clear();
            using (SKPaint paint = new SKPaint())
            {
                paint.IsAntialias = true;
                paint.Color = _lineColor.ToSKColor();
                paint.Style = SKPaintStyle.Stroke;
                paint.StrokeWidth = 1f;
                // Info gives device pixels, so the stroke is one physical pixel thick at any
                // screen density; drawn through the middle of the top pixel row, it is not clipped.
                canvas.DrawLine(0, 0.5f, info.Width, 0.5f, paint);
            }
        }
    }
}
