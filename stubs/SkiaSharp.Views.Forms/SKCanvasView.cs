// Stand-in for SkiaSharp.Views.Forms: a canvas view that, when invalidated, raises PaintSurface on
// a real SkiaSharp surface of its size; nothing is put on a screen.
using System;
using Xamarin.Forms;

namespace SkiaSharp.Views.Forms
{
    public class SKPaintSurfaceEventArgs : EventArgs
    {
        public SKPaintSurfaceEventArgs(SKSurface surface, SKImageInfo info)
        {
            Surface = surface;
            Info = info;
        }

        public SKSurface Surface { get; }
        public SKImageInfo Info { get; }
    }

    public class SKCanvasView : View
    {
        public event EventHandler<SKPaintSurfaceEventArgs> PaintSurface;

        public SKCanvasView()
        {
            SizeChanged += (s, e) => InvalidateSurface();
        }

        /// <summary>
        /// Paints at once on a surface of the view's size, or of its requested size before layout.
        /// </summary>
        public void InvalidateSurface()
        {
            var width = (int)Math.Max(1, Width > 0 ? Width : WidthRequest);
            var height = (int)Math.Max(1, Height > 0 ? Height : HeightRequest);
            var info = new SKImageInfo(width, height);
            using (var surface = SKSurface.Create(info))
                PaintSurface?.Invoke(this, new SKPaintSurfaceEventArgs(surface, info));
        }
    }

    public static class Extensions
    {
        public static SKColor ToSKColor(this Color color) =>
            new SKColor((byte)(color.R * 255), (byte)(color.G * 255), (byte)(color.B * 255), (byte)(color.A * 255));
    }
}
