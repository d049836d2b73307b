/*
 * Paints a grid of rotated, shadowed text over an image and writes the result as PNG or JPEG.
 * WatermarkDirectory walks a source tree and passes each .jpg, .jpeg and .png file to
 * WatermarkImage, keeping its relative path under the output directory.
 */
using System;
using System.IO;
using SkiaSharp;

namespace AppHost;

internal static class WatermarkExporter
{
    internal static void WatermarkImage(string source, string output)
    {
        using var original = SKBitmap.Decode(source) ?? throw new InvalidDataException(Localized.Strings.ImageCouldNotBeRead());
        // The target is opaque and cleared to white before drawing, so transparent source pixels
        // end up white, not black.
        using var bitmap = new SKBitmap(original.Width, original.Height, SKColorType.Bgra8888, SKAlphaType.Opaque);
        using (var canvas = new SKCanvas(bitmap))
        {
            canvas.Clear(SKColors.White);
            canvas.DrawBitmap(original, 0f, 0f);
            // Picks a typeface that can render that character, falling back to the default
            // typeface.
            using var typeface = SKFontManager.Default.MatchCharacter(Localized.Strings.WatermarkFontFamily(), '优') ?? SKTypeface.Default;
            // Size is clamp(width/24, 8, 22) × 1.2. A 1200-pixel-wide image gives 50 → 22 → 26.4;
            // a 120-pixel-wide one gives 5 → 8 → 9.6.
            using var font = new SKFont(typeface, Math.Clamp(bitmap.Width / 24f, 8f, 22f) * 1.2f);
            using var textPaint = new SKPaint { Color = SKColors.White, IsAntialias = true };
            using var shadowPaint = new SKPaint { Color = new SKColor(0, 0, 0, 90), IsAntialias = true };
            int spacing = Math.Min(bitmap.Width, 420);
            // Rows are ceil(height/160), at least 1, with each centred in its band. Columns start
            // half a spacing in. For 1000×800 this gives 5 rows at y 80, 240 … 720 and columns at
            // x 210 and 630.
            for (int rows = Math.Max(1, (int)Math.Ceiling(bitmap.Height / 160d)), row = 0; row < rows; row++)
            {
                for (float x = spacing / 2f; x < bitmap.Width; x += spacing)
                {
                    canvas.Save();
                    canvas.Translate(x, (row + 0.5f) * bitmap.Height / rows);
                    canvas.RotateDegrees(-20f);
                    // The ascent is negative, so this offset centres the text vertically on the
                    // rotated origin.
                    float baseline = -(font.Metrics.Ascent + font.Metrics.Descent) / 2f;
                    // The translucent shadow is drawn first, 1 pixel down and right, so the white
                    // text lands on top of it.
                    canvas.DrawText(Localized.Strings.WatermarkText(), 1f, baseline + 1f, SKTextAlign.Center, font, shadowPaint);
                    canvas.DrawText(Localized.Strings.WatermarkText(), 0f, baseline, SKTextAlign.Center, font, textPaint);
                    canvas.Restore();
                }
            }
        }

        Directory.CreateDirectory(Path.GetDirectoryName(output)!);
        using var image = SKImage.FromBitmap(bitmap);
        // Only an output ending in PNG (any case) is written as PNG. Every other extension gets
        // JPEG at quality 96.
        using var data = image.Encode(Path.GetExtension(output).Equals(Localized.Strings.PngExtension(), StringComparison.OrdinalIgnoreCase)
            ? SKEncodedImageFormat.Png : SKEncodedImageFormat.Jpeg, 96);
        using var file = File.Create(output);
        data.SaveTo(file);
    }

    internal static void WatermarkDirectory(string sourceDirectory, string outputDirectory)
    {
        foreach (var path in Directory.EnumerateFiles(sourceDirectory, Localized.Strings.AllFilesSearchPattern(), SearchOption.AllDirectories))
        {
            var extension = Path.GetExtension(path).ToLowerInvariant();
            // The extension is lowercased first, so upper-case extensions still match. Other files
            // are skipped.
            if (extension == Localized.Strings.JpgExtension() || extension == Localized.Strings.JpegExtension() || extension == Localized.Strings.PngExtension())
                WatermarkImage(path, Path.Combine(outputDirectory, Path.GetRelativePath(sourceDirectory, path)));
        }
    }
}
