using GarreZa.Models;
using GarreZa.Services;
using SkiaSharp;

namespace AppHost;

/// <summary>
/// Draws page elements into still images for the video export. Coordinates are those of the
/// 640x360 page, drawn at twice that size.
/// </summary>
internal static class RichTextImage
{
    private const float Scale = 2;

    /// <summary>
    /// A text element fills the page. An image with a caption covers the union of the page and
    /// the caption box (the bounds the video projection maps): the image fills the page and the
    /// caption text is drawn in its box.
    /// </summary>
    internal static void Render(PageElement element, string path)
    {
        var (page, caption, bounds) = element.Kind == PageElementKind.Image ? ImageCaptionLayout.Page(element) : (new(0, 0, 640, 360), new(0, 0, 640, 360), new(0, 0, 640, 360));
        using var bitmap = new SKBitmap((int)Math.Ceiling(bounds.Width * Scale), (int)Math.Ceiling(bounds.Height * Scale));
        using (var canvas = new SKCanvas(bitmap))
        {
            canvas.Clear(SKColors.Transparent);
            canvas.Scale(Scale);
            canvas.Translate((float)-bounds.X, (float)-bounds.Y);
            if (element.Kind == PageElementKind.Image)
            {
                using var image = SKBitmap.Decode(element.Source) ?? throw new InvalidDataException(Localized.Strings.ImageCouldNotBeRead());
                // Stretched to the page, as an image without a caption is stretched to its corners.
                canvas.DrawBitmap(image, Rect(page));
            }
            var background = Color(element.BackgroundColor, SKColors.Black);
            using (var fill = new SKPaint { Color = background.WithAlpha((byte)(background.Alpha * Math.Clamp(element.BackgroundOpacity, 0, 1))), IsAntialias = true })
                canvas.DrawRect(Rect(caption), fill);
            var padding = element.Presentation?.Card?.Padding ?? 12;
            var area = new ImageCaptionLayout.Box(caption.X + padding, caption.Y + padding, Math.Max(1, caption.Width - 2 * padding), Math.Max(1, caption.Height - 2 * padding));
            var vertical = element.Kind == PageElementKind.Image && element.CaptionWritingMode == "vertical";
            using var paint = new SKPaint { IsAntialias = true };
            foreach (var glyph in RichTextLayout.Layout(element, (text, style) => { using var font = Font(text, style); return font.MeasureText(text); }, area.Width, area.Height))
            {
                using var font = Font(glyph.Text, glyph.Style);
                paint.Color = Color(glyph.Style.Color, SKColors.White);
                var size = glyph.Style.FontSize ?? element.FontSize;
                // The glyph is centred in its line (1.6 x size) or, in a column, in its advance.
                var baseline = (float)(area.Y + glyph.Y + (vertical ? size : size * 1.6) / 2) - (font.Metrics.Ascent + font.Metrics.Descent) / 2;
                var x = (float)(area.X + glyph.X);
                canvas.DrawText(glyph.Text, x, baseline, font, paint);
                if (glyph.Style.Underline) canvas.DrawRect(x, baseline + font.Size / 10, (float)glyph.Width, Math.Max(1, font.Size / 16), paint);
            }
        }
        Save(bitmap, path);
    }

    internal static void CopyFrame(string source, string destination)
    {
        using var bitmap = SKBitmap.Decode(source) ?? throw new InvalidDataException(Localized.Strings.ImageCouldNotBeRead());
        Save(bitmap, destination);
    }

    private static SKRect Rect(ImageCaptionLayout.Box box) => new((float)box.X, (float)box.Y, (float)(box.X + box.Width), (float)(box.Y + box.Height));

    private static SKColor Color(string? value, SKColor fallback) => SKColor.TryParse(value, out var color) ? color : fallback;

    /// <summary>The run's family and style, or a font that has the glyph (for Chinese text).</summary>
    private static SKFont Font(string text, TextRun style)
    {
        var weight = style.Bold ? SKFontStyleWeight.Bold : SKFontStyleWeight.Normal;
        var slant = style.Italic ? SKFontStyleSlant.Italic : SKFontStyleSlant.Upright;
        var fontStyle = new SKFontStyle(weight, SKFontStyleWidth.Normal, slant);
        var typeface = SKFontManager.Default.MatchFamily(style.FontFamily, fontStyle);
        if (typeface is null || !typeface.ContainsGlyphs(text))
            typeface = SKFontManager.Default.MatchCharacter(style.FontFamily, fontStyle, null, char.ConvertToUtf32(text, 0)) ?? typeface ?? SKTypeface.Default;
        return new SKFont(typeface, (float)(style.FontSize ?? 24));
    }

    /// <summary>PNG for a .png path, JPEG otherwise.</summary>
    private static void Save(SKBitmap bitmap, string path)
    {
        using var image = SKImage.FromBitmap(bitmap);
        using var data = image.Encode(Path.GetExtension(path).Equals(Localized.Strings.PngExtension(), StringComparison.OrdinalIgnoreCase) ? SKEncodedImageFormat.Png : SKEncodedImageFormat.Jpeg, 95);
        using var file = File.Create(path);
        data.SaveTo(file);
    }
}
