/*
 * Reads a panorama's pixel size and writes a scaled-down preview copy with SkiaSharp. GetSize only
 * opens a codec to read the header, while CreatePreview decodes the whole image, draws it on a
 * white surface no wider than the limit, and saves it as PNG or JPEG depending on the
 * destination's extension.
 */
using SkiaSharp;

namespace GarreZa.Services;

public static class PlatformImages
{
	public static (int Width, int Height) GetSize(string path)
	{
		using FileStream stream = File.OpenRead(path);
		using SKCodec codec = SKCodec.Create(stream) ?? throw new InvalidDataException("Неподдерживаемый файл панорамы: " + path);
		return (codec.Info.Width, codec.Info.Height);
	}

	public static void CreatePreview(string source, string destination, int maxWidth = 1600)
	{
		if (maxWidth < 1)
			throw new ArgumentOutOfRangeException(nameof(maxWidth));
		using SKBitmap bitmap = SKBitmap.Decode(source) ?? throw new InvalidDataException("Неподдерживаемый файл панорамы: " + source);
		int width = Math.Min(maxWidth, bitmap.Width);
		// The width is capped but never raised. For example, a 6000×3000 source with the default
		// 1600 gives 1600 wide and Math.Round(3000 × 1600 / 6000) = 800 high. Math.Max keeps a
		// very wide, short image at least one pixel tall.
		int height = Math.Max(1, (int)Math.Round((double)bitmap.Height * width / bitmap.Width));
		using SKSurface surface = SKSurface.Create(new SKImageInfo(width, height));
		using SKImage image = SKImage.FromBitmap(bitmap);
		surface.Canvas.Clear(SKColors.White);
		surface.Canvas.DrawImage(image, new SKRect(0, 0, width, height), new SKSamplingOptions(SKFilterMode.Linear, SKMipmapMode.Linear), null);
		Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(destination))!);
		using SKImage snapshot = surface.Snapshot();
		bool png = Path.GetExtension(destination).Equals(".png", StringComparison.OrdinalIgnoreCase);
		using SKData data = snapshot.Encode(png ? SKEncodedImageFormat.Png : SKEncodedImageFormat.Jpeg, 96);
		using FileStream output = File.Create(destination);
		data.SaveTo(output);
	}
}
