/*
 * Draws a horizontal bar split into one colored segment per entry of ColorList, with a white
 * pointer placed along it by Percent. Both property handlers only invalidate the SkiaSharp canvas
 * created in the constructor. The paint handler then clears it and calls DrawBar before
 * DrawProgress, so the pointer lands on top of the segments. All geometry comes from the canvas's
 * pixel size at paint time, and nothing is drawn while ColorList is null.
 */
using System;
using System.Collections.Generic;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DrameMex.Mobile.Views.Components
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ColorProgressBar : ContentView
    {
        public static readonly BindableProperty ColorListProperty =
            BindableProperty.Create(nameof(ColorList), typeof(List<Color>), typeof(ColorProgressBar), null, propertyChanged: OnColorListChanged);
        public static readonly BindableProperty PercentProperty =
            BindableProperty.Create(nameof(Percent), typeof(double), typeof(ColorProgressBar), null, propertyChanged: OnPercentChanged);
        

        SKCanvasView _surface;
        /// <summary>
        /// The bar is 28 pixels tall, and its rounded ends use half that, 14, as their radius.
        /// </summary>
        private const float _barHeight = 28;
        private const float _radius = _barHeight / 2;

        private static void OnColorListChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = bindable as ColorProgressBar;
            view._surface.InvalidateSurface();
        }

        /// <summary>
        /// Only assigning a new list triggers a repaint. Changing the contents of the list already
        /// set does not reach OnColorListChanged.
        /// </summary>
        public List<Color> ColorList
        {
            get => (List<Color>)GetValue(ColorListProperty);
            set => SetValue(ColorListProperty, value);
        }

        private static void OnPercentChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = bindable as ColorProgressBar;
            view._surface.InvalidateSurface();
        }

        public double Percent
        {
            get => (double)GetValue(PercentProperty);
            set => SetValue(PercentProperty, value);
        }

        public ColorProgressBar()
        {
            InitializeComponent();
            _surface = new SKCanvasView();
            _surface.PaintSurface += OnCanvasViewPaintSurface;
            ProgressView.Content = _surface;
        }


        void OnCanvasViewPaintSurface(object sender, SKPaintSurfaceEventArgs e)
        {
            SKImageInfo info = e.Info;
            SKCanvas canvas = e.Surface.Canvas;
            canvas.Clear();
            DrawBar(canvas, info);
            DrawProgress(canvas, info);
        }

        private void DrawProgress(SKCanvas canvas, SKImageInfo info)
        {
            if (ColorList == null) return;

            var space = 3;
            // The pointer's travel is the width minus 3 pixels per segment and one bar height,
            // starting 14 pixels in. With width 300, three colors and Percent 0.5, progressWidth =
            // 300 - 9 - 28 = 263 and x = 14 + 131.5 = 145.5.
            var progressWidth = Convert.ToSingle(info.Width) - (space * ColorList.Count) - _barHeight;
            int y = info.Height / 2;
            var x = _radius + (progressWidth * (float)Percent);

            using (SKPaint paint = new SKPaint())
            {
                paint.IsAntialias = true;
                paint.Color = Color.White.ToSKColor();
                paint.Style = SKPaintStyle.Fill;
                var h = 10;
                var v = 10;

                SKPath path = new SKPath();
                // The path is a pentagon whose tip sits at the bar's vertical center. It widens to
                // 20 pixels at 10 pixels below the tip, then runs 20 pixels further down, so it
                // points up into the bar.
                path.MoveTo(x, y);
                path.LineTo(x + h, y + v);
                path.LineTo(x + h, y + v + h * 2);
                path.LineTo(x - h, y + v + h * 2);
                path.LineTo(x - h, y + v);
                path.LineTo(x, y);

                canvas.DrawPath(path, paint);
            }
        }

        private void DrawBar(SKCanvas canvas, SKImageInfo info)
        {
            if (ColorList == null) return;
            var space = 3;
            // Each segment gets an equal share of the width less a 3-pixel gap. Width 300 with
            // three colors gives part = 97, with segments starting at 0, 100 and 200.
            var part = (Convert.ToSingle(info.Width) / Convert.ToSingle(ColorList.Count)) - space;
            // The top edge of the 28-pixel bar, placed so the bar is centered vertically.
            var y = info.Height / 2 - _radius;

            int index = 0;
            foreach (var color in ColorList)
            {
                using (SKPaint paint = new SKPaint())
                {
                    paint.IsAntialias = true;
                    paint.Color = color.ToSKColor();
                    paint.Style = SKPaintStyle.Fill;

                    float currentPosition = ((part * index) + (space * index));
                    // The first segment has a rounded left end. With a single color only this
                    // branch runs, so that bar has no rounded right end.
                    if (index == 0)
                    {
                        // The path runs along the top, right and bottom edges. ArcTo then sweeps
                        // 180 degrees on this 28-pixel square from the bottom (90) around the left
                        // side to the top, closing the shape.
                        SKRect leftRounded = new SKRect(currentPosition, y, currentPosition + _barHeight, y + _barHeight);
                        SKPath path = new SKPath();
                        path.MoveTo(currentPosition + _radius, y);
                        path.LineTo(currentPosition + part, y);
                        path.LineTo(currentPosition + part, y + _barHeight);
                        path.LineTo(currentPosition + _radius, y + _barHeight);
                        path.ArcTo(leftRounded, 90, 180, false);
                        canvas.DrawPath(path, paint);
                        // The rounded branches advance index themselves because continue skips the
                        // increment at the end of the loop.
                        index++;
                        continue;
                    }

                    if (index == ColorList.Count - 1)
                    {
                        SKRect rightRounded = new SKRect(currentPosition + part - _barHeight, y, currentPosition + part, y + _barHeight);
                        SKPath path = new SKPath();
                        path.MoveTo(currentPosition, y);
                        path.LineTo(currentPosition + part - _radius, y);
                        // The arc starts at the top (-90) and sweeps 180 degrees around the right
                        // side to the bottom. The path then returns along the bottom and left
                        // edges.
                        path.ArcTo(rightRounded, -90, 180, false);
                        path.LineTo(currentPosition, y + _barHeight);
                        path.LineTo(currentPosition, y);
                        canvas.DrawPath(path, paint);
                        index++;
                        continue;
                    }

                    // Segments between the first and last are plain rectangles.
                    SKRect segment = new SKRect(currentPosition, y, currentPosition + part, y + _barHeight);
                    canvas.DrawRect(segment, paint);
                }
                index++;
            } 
        }
    }
}
