/*
 * Draws a four-segment pill-shaped selector on a SkiaSharp canvas and keeps its selection in the
 * bindable SelectedIndex. A tap on one of four label views sets SelectedIndex. The change callback
 * redraws the canvas and, if a command is bound, runs it with the RaterTypes value for that index.
 * Each paint clears the canvas, resets all labels to the border color and draws the outline. It
 * then fills the selected segment, and that segment's Draw method recolors its label. Colors come
 * from the current user's theme at each read.
 */
using DrameMex.Mobile.Models;
using DrameMex.Mobile.Utilities;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DrameMex.Mobile.Views.Components
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RaterTypeSelectorView : ContentView
    {

        /// <summary>
        /// Two-way by default, so an index set by a tap flows back to the bound source as well as
        /// from it.
        /// </summary>
        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create(
            nameof(SelectedIndex),
            typeof(int),
            typeof(RaterTypeSelectorView), defaultBindingMode: BindingMode.TwoWay, propertyChanged: OnSelectedIndexChanged);

        public static readonly BindableProperty SelectionChangedCommandProperty = BindableProperty.Create(
            nameof(SelectionChangedCommand),
            typeof(ICommand),
            typeof(RaterTypeSelectorView), defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// Created in Initialize and handed to CircleView; OnSelectedIndexChanged invalidates it,
        /// so it must exist before SelectedIndex changes.
        /// </summary>
        SKCanvasView _circleCanvas;

        /// <summary>
        /// Read from App.CurrentUser on each access rather than cached, so it needs a current user
        /// with a theme whenever painting happens.
        /// </summary>
        private Color BorderColor { 
            get
            {
                return Color.FromHex(App.CurrentUser.StyleTheme.Colors.ResultRaterTypeSelectBorderColor);
            }
        }

        private Color SelectTextColor
        {
            get
            {
                return Color.FromHex(App.CurrentUser.StyleTheme.Colors.ResultRaterTypeSelectedTextColor);
            }
        }

        /// <summary>
        /// Maps index 0 to 3 onto Manager, Subordinate, Colleague and Contacts. Any other index
        /// leaves default(RaterTypes) and still executes the command with it.
        /// </summary>
        private static void OnSelectedIndexChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = bindable as RaterTypeSelectorView;
            // Requests a repaint so the filled segment and label colors follow the new index.
            view._circleCanvas.InvalidateSurface();

            if (view.SelectionChangedCommand != null)
            {
                var selectChangedType = default(RaterTypes);
                switch (view.SelectedIndex)
                {
                    case 0:
                        selectChangedType = RaterTypes.Manager;
                        break;
                    case 1:
                        selectChangedType = RaterTypes.Subordinate;
                        break;
                    case 2:
                        selectChangedType = RaterTypes.Colleague;
                        break;
                    case 3:
                        selectChangedType = RaterTypes.Contacts;
                        break;
                }

                view.SelectionChangedCommand.Execute(selectChangedType);
            }
        }

        public int SelectedIndex
        {
            get { return (int)GetValue(SelectedIndexProperty); }
            set { SetValue(SelectedIndexProperty, value); }
        }

        public ICommand SelectionChangedCommand
        {
            get { return (ICommand)GetValue(SelectionChangedCommandProperty); }
            set { SetValue(SelectionChangedCommandProperty, value); }
        }

        public RaterTypeSelectorView()
        {
            InitializeComponent();
            Initialize();
        }

        private void Initialize() {
            _circleCanvas = new SKCanvasView();
            _circleCanvas.PaintSurface += OnCanvasViewPaintSurface;
            CircleView.Content = _circleCanvas;
            AddGestures();
        }

        /// <summary>
        /// Each tap only sets SelectedIndex; redraw and command run from the property-changed
        /// callback. Tapping the segment already selected sets an equal value, which Xamarin.Forms
        /// does not report as a change, so nothing reruns.
        /// </summary>
        private void AddGestures()
        {
            var firstTap = new TapGestureRecognizer();
            firstTap.Tapped += (s,e) =>
            {
                SelectedIndex = 0;
            };
            FirstView.GestureRecognizers.Add(firstTap);

            var secondTap = new TapGestureRecognizer();
            secondTap.Tapped += (s, e) =>
            {
                SelectedIndex = 1;
            };
            SecondView.GestureRecognizers.Add(secondTap);

            var thirdTap = new TapGestureRecognizer();
            thirdTap.Tapped += (s, e) =>
            {
                SelectedIndex = 2;
            };
            ThirdView.GestureRecognizers.Add(thirdTap);

            var fourthTap = new TapGestureRecognizer();
            fourthTap.Tapped += (s, e) =>
            {
                SelectedIndex = 3;
            };
            FourthView.GestureRecognizers.Add(fourthTap);
        }

        void OnCanvasViewPaintSurface(object sender, SKPaintSurfaceEventArgs e)
        {
            SKImageInfo info = e.Info;
            SKCanvas canvas = e.Surface.Canvas;
            canvas.Clear();

            // Resets every label to the border color first, so that only the label the Draw call
            // below recolors shows as selected; this order is needed or the previous selection
            // keeps its highlight.
            FirstView.TextColor = BorderColor;
            SecondView.TextColor = BorderColor;
            ThirdView.TextColor = BorderColor;
            FourthView.TextColor = BorderColor;

            var coordinates = GetCoordinates(info);
            DrawBorder(coordinates, canvas);
            // An index outside 0 to 3 draws only the outline, with no segment filled.
            switch (SelectedIndex) {
                case 0:
                    DrawFirst(coordinates, canvas);
                    break;
                case 1:
                    DrawSecond(coordinates, canvas);
                    break;
                case 2:
                    DrawThird(coordinates, canvas);
                    break;
                case 3:
                    DrawFourth(coordinates, canvas);
                    break;
            }
        }

        /// <summary>
        /// Splits the inner width into four equal segments with left and right end caps. For
        /// example, with Width 405 and Height 50: eachW = (405 - 10) / 4 = 98.75 and trueHeight =
        /// 40. So w1 = 103.75, w2 = 202.5 and w3 = 301.25. The left cap spans x0 5 to a1 45, with
        /// x1 = a0 = 25. The right cap spans a2 360 to x3 400, with a3 = 380 and x2 = 375. y0 is 5
        /// and y1 is 45.
        /// </summary>
        private RoundBarCoordinates GetCoordinates(SKImageInfo info) {
            var padding = 5f;
            var canvasPadding = 5f;
            var eachW = (info.Width - 2 * canvasPadding) / 4;
            var trueHeight = info.Height - padding * 2;
            var coordinates = new RoundBarCoordinates
            {
                x0 = canvasPadding,
                x1 = (info.Height / 2),
                x3 = info.Width - canvasPadding,
                y0 = padding,
                y1 = (info.Height - padding),
                a0 = padding + (trueHeight / 2),
                a1 = padding + trueHeight,
                a2 = (info.Width - padding - trueHeight),
                a3 = info.Width - padding - (trueHeight / 2),
                w1 = (eachW + canvasPadding),
                w2 = (eachW * 2 + canvasPadding),
                w3 = (eachW * 3 + canvasPadding),
                x2 = (info.Width - padding - (info.Height / 2))
            };
            return coordinates;
        }

        /// <summary>
        /// Strokes the outline in two contours: the top edge plus the right half-circle, then the
        /// bottom edge plus the left half-circle.
        /// </summary>
        private void DrawBorder(RoundBarCoordinates co, SKCanvas canvas)
        {
            using (var paint = new SKPaint())
            {
                paint.IsAntialias = true;
                paint.Color = BorderColor.ToSKColor();
                paint.Style = SKPaintStyle.Stroke;
                paint.StrokeWidth = 1;
                var path = new SKPath();
                path.MoveTo(co.x1, co.y0);
                path.LineTo(co.a2, co.y0);
                // Sweeps 180 degrees clockwise from the top of the right cap's bounding square
                // down to its bottom, joined by a line from the current point.
                path.ArcTo(new SKRect(co.a2, co.y0, co.x3, co.y1), -90, 180, false);
                // Starts a new contour at the bottom of the right cap (a3, y1), where the previous
                // arc ends.
                path.MoveTo(co.a3, co.y1);
                path.LineTo(co.a0, co.y1);
                // Sweeps from the bottom of the left cap, 90 degrees, around to its top;
                // forceMoveTo true starts the arc as a new contour instead of drawing a line to
                // it.
                path.ArcTo(new SKRect(co.x0, co.y0, co.a1, co.y1), 90, 180, true);
                canvas.DrawPath(path, paint);
            }
        }

        /// <summary>
        /// Fills the first segment: a rectangle from x1 to the first divider w1, closed on the left
        /// by the same half-circle the outline uses.
        /// </summary>
        private void DrawFirst(RoundBarCoordinates co, SKCanvas canvas)
        {
            FirstView.TextColor = SelectTextColor;
            using (var paint = new SKPaint())
            {
                paint.IsAntialias = true;
                paint.Color = BorderColor.ToSKColor();
                paint.Style = SKPaintStyle.Fill;
                paint.StrokeWidth = 1;
                var path = new SKPath();
                path.MoveTo(co.x1, co.y0);
                path.LineTo(co.w1, co.y0);
                path.LineTo(co.w1, co.y1);
                path.LineTo(co.x1, co.y1);
                path.ArcTo(new SKRect(co.x0, co.y0, co.a1, co.y1), 90, 180, true);
                canvas.DrawPath(path, paint);
            }
        }

        /// <summary>
        /// Fills the rectangle between dividers w1 and w2.
        /// </summary>
        private void DrawSecond(RoundBarCoordinates co, SKCanvas canvas)
        {
            SecondView.TextColor = SelectTextColor;
            using (var paint = new SKPaint())
            {
                paint.IsAntialias = true;
                paint.Color = BorderColor.ToSKColor();
                paint.Style = SKPaintStyle.Fill;
                var path = new SKPath();
                path.MoveTo(co.w1, co.y0);
                path.LineTo(co.w2, co.y0);
                path.LineTo(co.w2, co.y1);
                path.LineTo(co.w1, co.y1);
                path.LineTo(co.w1, co.y0);
                canvas.DrawPath(path, paint);
            }
        }

        /// <summary>
        /// Fills the rectangle between dividers w2 and w3.
        /// </summary>
        private void DrawThird(RoundBarCoordinates co, SKCanvas canvas)
        {
            ThirdView.TextColor = SelectTextColor;
            using (var paint = new SKPaint())
            {
                paint.IsAntialias = true;
                paint.Color = BorderColor.ToSKColor();
                paint.Style = SKPaintStyle.Fill;
                var path = new SKPath();
                path.MoveTo(co.w2, co.y0);
                path.LineTo(co.w3, co.y0);
                path.LineTo(co.w3, co.y1);
                path.LineTo(co.w2, co.y1);
                path.LineTo(co.w2, co.y0);
                canvas.DrawPath(path, paint);
            }
        }

        /// <summary>
        /// Fills from the last divider w3 to x2 and around the right half-circle, then back along
        /// the bottom to w3.
        /// </summary>
        private void DrawFourth(RoundBarCoordinates co, SKCanvas canvas)
        {
            FourthView.TextColor = SelectTextColor;
            using (var paint = new SKPaint())
            {
                paint.IsAntialias = true;
                paint.Color = BorderColor.ToSKColor();
                paint.Style = SKPaintStyle.Fill;
                var path = new SKPath();
                path.MoveTo(co.w3, co.y0);
                path.LineTo(co.x2, co.y0);
                path.ArcTo(new SKRect(co.a2, co.y0, co.x3, co.y1), -90, 180, true);
                path.LineTo(co.w3, co.y1);
                path.LineTo(co.w3, co.y0);
                canvas.DrawPath(path, paint);
            }
        }
    }
}
