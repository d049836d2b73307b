using SkiaSharp;

namespace GarreZa.Services;

public static class GifFrames
{
    /// <summary>The sum of the frame durations; a still image gives 0.</summary>
    public static double DurationSeconds(string path)
    {
        using var codec = SKCodec.Create(path) ?? throw new InvalidDataException(Localized.Strings.ImageCouldNotBeRead());
        return codec.FrameInfo.Sum(frame => frame.Duration) / 1000d;
    }
}
