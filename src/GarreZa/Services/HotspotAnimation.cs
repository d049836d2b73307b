/*
 * Works out whether an icon image is an animation strip and, if so, its frame size and count.
 * Resolve reads the image's pixel size from its header, hashes the whole file, and reuses the
 * element's stored geometry while the hash and sizes still agree. Otherwise it infers a vertical
 * or horizontal strip from size tables or a marker in the file name. Capture runs Resolve over
 * every element in a project and writes the result back.
 */
using System;
using System.Buffers.Binary;
using System.IO;
using System.Security.Cryptography;
using System.Collections.Generic;
using System.Linq;
using GarreZa.Models;

namespace GarreZa.Services;

/// <summary>Derives viewer-independent sprite metadata when an icon has no stored sequence geometry.</summary>
public static class HotspotAnimation
{
    /// <summary>
    /// Square frame sizes accepted for horizontal strips; the lookup key is always the height
    /// twice, so only the frame edge matters.
    /// </summary>
    private static readonly HashSet<string> IconFrameSizes = new(StringComparer.OrdinalIgnoreCase)
    {
        "128x128", "16x16", "20x20", "24x24", "256x256", "32x32", "40x40", "48x48", "512x512", "64x64", "96x96",
    };
    /// <summary>
    /// Whole-image sizes accepted for vertical strips without the name marker; the square entries
    /// never pass, because Resolve also requires the height to exceed the width.
    /// </summary>
    private static readonly HashSet<string> StackedSizes = new(StringComparer.OrdinalIgnoreCase)
    {
        "128x1280", "128x256", "16x160", "16x16", "20x20", "256x2560", "256x256", "32x320", "32x32", "40x400",
        "40x40", "48x480", "48x48", "512x5120", "512x512", "64x640", "64x64", "96x960", "96x96",
    };

    public static HotspotIconAnimation? Resolve(SceneElement item)
    {
        if (!File.Exists(item.IconPath)) return null;
        try
        {
            using var stream = File.OpenRead(item.IconPath);
            Span<byte> header = stackalloc byte[24];
            // A file shorter than 24 bytes, or whose first eight bytes differ from the listed
            // ones, gives null.
            if (stream.Read(header) != 24 || !header[..8].SequenceEqual(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }))
                return null;
            // Width and height are read as big-endian integers from bytes 16 to 19 and 20 to 23.
            int width = BinaryPrimitives.ReadInt32BigEndian(header[16..20]);
            int height = BinaryPrimitives.ReadInt32BigEndian(header[20..24]);
            // Rewinds so the hash covers the whole file, not just what follows the header.
            stream.Position = 0;
            string hash = Convert.ToHexString(SHA256.HashData(stream));
            var stored = item.IconAnimation;
            // Stored geometry is kept only if the file is unchanged and its frames still tile the
            // image exactly; the long products stop a large frame count from overflowing.
            if (stored?.ContentHash == hash && stored.FrameWidth > 0 && stored.FrameHeight > 0 && stored.FrameCount > 1 &&
                (stored.Vertical
                    ? stored.FrameWidth == width && (long)stored.FrameHeight * stored.FrameCount == height
                    : stored.FrameHeight == height && (long)stored.FrameWidth * stored.FrameCount == width))
                return stored;
            bool namedStrip = Path.GetFileNameWithoutExtension(item.IconPath).Contains(Localized.Strings.IndicatorFrameBase(), StringComparison.OrdinalIgnoreCase);
            // A 64x640 image gives ten 64x64 frames stacked top to bottom.
            if ((StackedSizes.Contains($"{width}x{height}") || namedStrip) && width > 0 && height > width && height % width == 0)
                return new HotspotIconAnimation(hash, width, width, height / width) { Vertical = true };
            // A horizontal strip needs a width that is an exact multiple of the height and, without
            // the frame marker, frames of a listed icon size; 640x64 gives ten 64x64 frames.
            if ((IconFrameSizes.Contains($"{height}x{height}") || namedStrip) && height > 0 && width > height && width % height == 0)
                return new HotspotIconAnimation(hash, height, height, width / height);
            return null;
        }
        catch (IOException) { return null; }
        catch (UnauthorizedAccessException) { return null; }
    }

    /// <summary>Lists image files, skipping frame strips that have a still beside them, with numbered frame files first.</summary>
    public static IEnumerable<string> LibraryFiles(string folder) =>
        Directory.EnumerateFiles(folder)
            .Where(file => Path.GetExtension(file).ToLowerInvariant() is ".jpg" or ".jpeg" or ".png" or ".bmp" or ".gif" or ".webp")
            .Where(file => Path.GetFileNameWithoutExtension(file).EndsWith(Localized.Strings.IndicatorFrameBase(), StringComparison.OrdinalIgnoreCase)
                ? !File.Exists(Path.Combine(folder, Path.GetFileNameWithoutExtension(file)[..^4] + Localized.Strings.PngExtension()))
                : true)
            .OrderBy(file => Enumerable.Any(Enumerable.Range(1, 11), stage => Path.GetFileName(file).Equals($"{Localized.Strings.FrameFilePrefix()}{stage.ToString(Localized.Strings.FrameNumberFormat())}{Localized.Strings.PngExtension()}", StringComparison.OrdinalIgnoreCase)) ? 0 : 1)
            .ThenBy(Path.GetFileName, StringComparer.OrdinalIgnoreCase);

    /// <summary>Stores the logical grid for sprites from either supported packaging layout.</summary>
    public static void Capture(TourProject project)
    {
        // An element whose icon file is missing keeps its stored animation, while a present file
        // that no longer qualifies sets it to null.
        foreach (var item in project.Scenes.SelectMany(scene => scene.Elements))
            if (File.Exists(item.IconPath)) item.IconAnimation = Resolve(item);
    }
}
