/*
 * Checks a PNG data URL by walking its chunk structure with CRC checks. It stores the decoded
 * bytes under a SHA-256 content name, so identical images share one file. It then turns a stored
 * file into a media reference, either cached as is or as a watermarked JPEG named by the hash of
 * the source bytes.
 */
using System.Buffers.Binary;
using System.Security.Cryptography;
using AppHost;

namespace GarreZa.Services;

/// <summary>Scene-thumbnail capture, storage, and watermarked export.</summary>
public static class SceneCover
{
    public static byte[] DecodePng(string dataUrl)
    {
        // The length cap bounds decoding: 3,900,000 base64 characters decode to at most about 2.9
        // MB.
        if (dataUrl.Length > 3_900_000 || !dataUrl.StartsWith("data:image/png;base64,", StringComparison.Ordinal)) throw new ArgumentException("Invalid thumbnail.");
        byte[] png;
        try { png = Convert.FromBase64String(dataUrl["data:image/png;base64,".Length..]); }
        catch (FormatException ex) { throw new ArgumentException("Invalid thumbnail.", ex); }
        // 45 bytes is the smallest possible image: an 8-byte signature, a 25-byte IHDR chunk (12
        // bytes of framing plus 13 of data) and a 12-byte empty IEND.
        if (png.Length < 45 || !png.AsSpan(0, 8).SequenceEqual(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 })
            || BinaryPrimitives.ReadUInt32BigEndian(png.AsSpan(8, 4)) != 13 || !png.AsSpan(12, 4).SequenceEqual("IHDR"u8)) throw new ArgumentException("PNG required.");
        uint width = BinaryPrimitives.ReadUInt32BigEndian(png.AsSpan(16, 4)), height = BinaryPrimitives.ReadUInt32BigEndian(png.AsSpan(20, 4));
        // The product is taken as long so it cannot wrap. 4096 by 4096 passes each side check, but
        // its 16,777,216 pixels exceed the 4,194,304 limit.
        if (width is 0 or > 4096 || height is 0 or > 4096 || (long)width * height > 4_194_304) throw new ArgumentException("Thumbnail dimensions are unsafe.");
        bool idat = false;
        for (int offset = 8; offset <= png.Length - 12; )
        {
            uint length = BinaryPrimitives.ReadUInt32BigEndian(png.AsSpan(offset, 4));
            // A declared length that runs past the buffer stops the walk, and the walk then ends
            // in the Invalid PNG exception below, as every break does.
            if (length > png.Length - offset - 12) break;
            var type = png.AsSpan(offset + 4, 4);
            uint crc = 0xFFFFFFFF;
            // CRC-32 with the reflected polynomial, computed over the chunk type and data as PNG
            // defines it.
            foreach (byte value in png.AsSpan(offset + 4, checked((int)length + 4)))
            {
                crc ^= value;
                for (int i = 0; i < 8; i++) crc = (crc >> 1) ^ ((crc & 1) != 0 ? 0xEDB88320 : 0);
            }
            if ((crc ^ 0xFFFFFFFF) != BinaryPrimitives.ReadUInt32BigEndian(png.AsSpan(offset + 8 + (int)length, 4))) break;
            if (type.SequenceEqual("IDAT"u8)) idat = true;
            if (type.SequenceEqual("IEND"u8))
            {
                // Success needs an empty IEND that ends the buffer exactly and comes after at
                // least one IDAT.
                if (!idat || length != 0 || offset + 12 != png.Length) break;
                return png;
            }
            offset += (int)length + 12;
        }
        throw new ArgumentException("Invalid PNG.");
    }

    public static string SavePng(string dataUrl)
    {
        var bytes = DecodePng(dataUrl);
        string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "GarreZa", "covers");
        Directory.CreateDirectory(folder);
        string path = Path.Combine(folder, Convert.ToHexString(SHA256.HashData(bytes)) + ".png");
        // Because the name comes from the content hash, an existing file already holds the same
        // bytes and is left as it is.
        if (!File.Exists(path)) File.WriteAllBytes(path, bytes);
        return path;
    }

    public static string Export(string? source, string mediaFolder, bool watermark)
    {
        if (string.IsNullOrWhiteSpace(source) || !File.Exists(source)) return "";
        if (!watermark) return ProductAssetReferencer.MediaPrefix + Uri.EscapeDataString(FileHashCache.CacheFile(source, mediaFolder));
        using var hash = SHA256.Create();
        string name = "watermarked-" + Convert.ToHexString(hash.ComputeHash(File.ReadAllBytes(source))) + ".jpg";
        WatermarkExporter.WatermarkImage(source, Path.Combine(mediaFolder, name));
        return ProductAssetReferencer.MediaPrefix + name;
    }
}
