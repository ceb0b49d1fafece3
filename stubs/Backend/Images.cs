// Stand-in for the app's backend server: the PNGs it serves, drawn with SkiaSharp (team logos and
// the per-rater-type result charts).
using SkiaSharp;

namespace DrameMex.Backend;

public static class Images
{
    /// <summary>A small logo: a rounded badge in the team colour with a white ring.</summary>
    public static byte[] Logo(string color)
    {
        using var bitmap = new SKBitmap(120, 60);
        using var canvas = new SKCanvas(bitmap);
        canvas.Clear(SKColors.Transparent);
        using var fill = new SKPaint { Color = SKColor.Parse(color), IsAntialias = true };
        using var ring = new SKPaint { Color = SKColors.White, IsAntialias = true, Style = SKPaintStyle.Stroke, StrokeWidth = 6 };
        canvas.DrawRoundRect(new SKRect(2, 2, 118, 58), 14, 14, fill);
        canvas.DrawCircle(30, 30, 16, ring);
        using var white = new SKPaint { Color = SKColors.White };
        canvas.DrawRect(56, 22, 50, 16, white);
        return Png(bitmap);
    }

    /// <summary>A bar chart: one bar per value (an average on the 1..6 scale), coloured in turn.</summary>
    public static byte[] Bars(IReadOnlyList<double> values, IReadOnlyList<string> colors)
    {
        const int width = 320, height = 180, top = 10, bottom = 170;
        using var bitmap = new SKBitmap(width, height);
        using var canvas = new SKCanvas(bitmap);
        canvas.Clear(SKColors.White);
        using var grid = new SKPaint { Color = new SKColor(0xDD, 0xDD, 0xDD), StrokeWidth = 1 };
        for (var i = 0; i <= 6; i++)
        {
            var y = bottom - i * (bottom - top) / 6f;
            canvas.DrawLine(10, y, width - 10, y, grid);
        }
        var slot = (width - 20f) / Math.Max(1, values.Count);
        for (var i = 0; i < values.Count; i++)
        {
            using var paint = new SKPaint { Color = SKColor.Parse(colors[i % colors.Count]), IsAntialias = true };
            var h = (float)(Math.Clamp(values[i], 0, 6) / 6 * (bottom - top));
            canvas.DrawRect(10 + i * slot + slot * 0.15f, bottom - h, slot * 0.7f, h, paint);
        }
        return Png(bitmap);
    }

    private static byte[] Png(SKBitmap bitmap)
    {
        using var image = SKImage.FromBitmap(bitmap);
        using var data = image.Encode(SKEncodedImageFormat.Png, 100);
        return data.ToArray();
    }
}
