/*
 * Checks that a media file fits a kind before it is used, and throws if it does not. PanoramaInput
 * fully decodes an image and, for panoramas, also requires a single frame and a 2:1 size.
 * MediaInput.File checks the extension against the kind's list, then existence and non-zero
 * length, then the content: GLB through HotspotLibrary, images by decoding, web pages by extension
 * only, and audio or video by header bytes. PageSource, HotspotSource, Changes and Picked turn
 * page elements, hotspots, changed property names or dialog filters into a kind and pass the path
 * to File.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using GarreZa.Models;

namespace GarreZa.Services;

public static class PanoramaInput
{
    /// <summary>
    /// With panorama false, the size and frame checks are skipped, but the first frame is still
    /// decoded in full, so truncated or corrupt data is caught.
    /// </summary>
    public static void ValidateFile(string path, bool panorama = true)
    {
        using var stream = File.OpenRead(path);
        using var codec = SkiaSharp.SKCodec.Create(stream) ?? throw new InvalidDataException(Localized.Strings.UnrecognizedImageFormat());
        if (panorama) ValidateSize(codec.Info.Width, codec.Info.Height);
        if (panorama && codec.FrameCount > 1) throw new InvalidDataException(Localized.Strings.PanoramaCannotBeAnimated());
        using var bitmap = new SkiaSharp.SKBitmap(codec.Info.Width, codec.Info.Height, SkiaSharp.SKColorType.Bgra8888, SkiaSharp.SKAlphaType.Premul);
        // Any result other than Success counts as corrupt, including partially decoded input.
        if (codec.GetPixels(bitmap.Info, bitmap.GetPixels()) != SkiaSharp.SKCodecResult.Success) throw new InvalidDataException(Localized.Strings.ImageIsCorrupt());
    }

    public static void ValidateSize(int width, int height)
    {
        // Height below 2 is rejected outright. Doubling in long avoids int overflow. 4096×2048
        // passes; 4000×2048 throws with both numbers in the message.
        if (height < 2 || width != height * 2L)
            throw new InvalidDataException($"{Localized.Strings.PanoramaMustBeTwoToOne()}{width}{Localized.Strings.SizeSeparator()}{height}{Localized.Strings.FullStop()}");
    }
}

public static class MediaInput
{
    /// <summary>
    /// Lookups compare the lowercased extension by exact equality, so entries only match if they
    /// are lowercase.
    /// </summary>
    private static readonly string[] ImageExtensions = [Localized.Strings.JpgExtension(), Localized.Strings.JpegExtension(), Localized.Strings.PngExtension(), Localized.Strings.BmpExtension(), Localized.Strings.GifExtension(), Localized.Strings.WebpExtension()];
    private static readonly string[] VideoExtensions = [Localized.Strings.Mp4Extension(), Localized.Strings.M4vExtension(), Localized.Strings.MovExtension(), Localized.Strings.WebmExtension()];
    private static readonly string[] AudioExtensions = [Localized.Strings.Mp3Extension(), Localized.Strings.WavExtension(), Localized.Strings.OggExtension(), Localized.Strings.M4aExtension(), Localized.Strings.AacExtension(), Localized.Strings.FlacExtension()];

    public static void File(string path, string kind)
    {
        // A blank path is accepted, so optional sources may stay unset.
        if (string.IsNullOrWhiteSpace(path)) return;
        var extension = Path.GetExtension(path).ToLowerInvariant();
        // Kinds are compared by string equality with the localized kind names. Digital human
        // allows video plus GIF, and movable allows images plus GLB.
        string[] allowed = kind switch
        {
            _ when kind == Localized.Strings.ImageKind() => ImageExtensions,
            _ when kind == Localized.Strings.VideoKind() => VideoExtensions,
            _ when kind == Localized.Strings.AudioKind() => AudioExtensions,
            _ when kind == Localized.Strings.DigitalHumanKind() => VideoExtensions.Concat([Localized.Strings.GifExtension()]).ToArray(),
            _ when kind == Localized.Strings.MovableKind() => ImageExtensions.Concat([Localized.Strings.GlbExtension()]).ToArray(),
            _ when kind == Localized.Strings.ModelKind() => [Localized.Strings.GlbExtension()],
            _ when kind == Localized.Strings.WebKind() => [Localized.Strings.HtmlExtension(), Localized.Strings.HtmExtension()],
            _ => throw new ArgumentException(Localized.Strings.UnknownMediaKind()) // 未知类型必须失败关闭
        };
        // The type check runs before the existence check, so a wrong extension is reported even
        // when the file is missing.
        if (!allowed.Contains(extension)) throw new InvalidDataException(Localized.Strings.UnsupportedFileType() + string.Join(Localized.Strings.ListSeparator(), allowed));
        if (!System.IO.File.Exists(path)) throw new FileNotFoundException(Localized.Strings.FileNotFound() + path);
        var info = new FileInfo(path);
        if (info.Length == 0) throw new InvalidDataException(Localized.Strings.FileIsEmpty());
        // Order matters here: GLB and image files finish in their own validators, and web files
        // need only exist and be non-empty. Only audio and video reach the header check below.
        if (extension == Localized.Strings.GlbExtension()) { HotspotLibrary.ValidateGlb(path); return; }
        if (ImageExtensions.Contains(extension)) { PanoramaInput.ValidateFile(path, false); return; }
        if (kind == Localized.Strings.WebKind()) return;
        using var file = System.IO.File.OpenRead(path);
        // Up to 32 bytes are read. A shorter file reads fewer, and every test below checks the
        // count before indexing.
        var header = new byte[32]; var read = file.Read(header);
        // MP4, M4V and M4A need the named box type at offset 4, after the 4-byte box size; MOV
        // accepts any of four box types there. WebM needs the EBML magic 1A 45 DF A3. WAV needs
        // the RIFF tag at 0 and the WAVE tag at 8. MP3 accepts an ID3 tag or a frame sync (FF,
        // then top three bits set). AAC accepts ADIF, or ADTS sync with the layer bits zero (mask
        // F6 equal to F0). Any other extension yields false and is rejected.
        bool signature = extension switch
        {
            _ when extension == Localized.Strings.Mp4Extension() || extension == Localized.Strings.M4vExtension() || extension == Localized.Strings.M4aExtension() => At(4, Localized.Strings.FtypBox(), header, read),
            _ when extension == Localized.Strings.MovExtension() => At(4, Localized.Strings.FtypBox(), header, read) || At(4, Localized.Strings.MoovBox(), header, read) || At(4, Localized.Strings.MdatBox(), header, read) || At(4, Localized.Strings.WideBox(), header, read),
            _ when extension == Localized.Strings.WebmExtension() => read >= 4 && header[0] == 0x1A && header[1] == 0x45 && header[2] == 0xDF && header[3] == 0xA3,
            _ when extension == Localized.Strings.WavExtension() => At(0, Localized.Strings.RiffSignature(), header, read) && At(8, Localized.Strings.WaveSignature(), header, read),
            _ when extension == Localized.Strings.OggExtension() => At(0, Localized.Strings.OggSignature(), header, read),
            _ when extension == Localized.Strings.FlacExtension() => At(0, Localized.Strings.FlacSignature(), header, read),
            _ when extension == Localized.Strings.Mp3Extension() => At(0, Localized.Strings.Id3Signature(), header, read) || (read >= 2 && header[0] == 0xFF && (header[1] & 0xE0) == 0xE0),
            _ when extension == Localized.Strings.AacExtension() => At(0, Localized.Strings.AdifSignature(), header, read) || (read >= 2 && header[0] == 0xFF && (header[1] & 0xF6) == 0xF0),
            _ => false
        };
        if (!signature) throw new InvalidDataException(Localized.Strings.ContentDoesNotMatchExtension());
    }

    /// <summary>
    /// True only when enough bytes were read and the ASCII text at the offset equals the value
    /// exactly.
    /// </summary>
    private static bool At(int offset, string value, byte[] bytes, int read)
        => read >= offset + value.Length && Encoding.ASCII.GetString(bytes, offset, value.Length) == value;

    public static void PageSource(PageElement page, string path)
    {
        // && binds tighter than ||, so the skip applies to text elements and to web elements whose
        // source is not local.
        if (page.Kind == PageElementKind.Web && page.WebSourceKind != WebSourceKind.Local || page.Kind == PageElementKind.Text) return;
        // Kinds not listed, such as plain images, are validated as images.
        var type = page.Kind switch
        {
            PageElementKind.Video => Localized.Strings.VideoKind(),
            PageElementKind.DigitalHuman => Localized.Strings.DigitalHumanKind(),
            PageElementKind.Movable => Localized.Strings.MovableKind(),
            PageElementKind.Model3D => Localized.Strings.ModelKind(),
            PageElementKind.Web => Localized.Strings.WebKind(),
            _ => Localized.Strings.ImageKind()
        };
        File(path, type);
    }

    public static void HotspotSource(SceneElementType type, string path)
    {
        var kind = type switch
        {
            SceneElementType.Model3D => Localized.Strings.ModelKind(),
            SceneElementType.Video => Localized.Strings.VideoKind(),
            SceneElementType.Audio => Localized.Strings.AudioKind(),
            _ => Localized.Strings.ImageKind()
        };
        File(path, kind);
    }

    /// <summary>
    /// Each changed field name is tested against every branch independently. Names that match
    /// nothing do nothing, and one name such as SourcePath may validate through the branch for the
    /// target's type.
    /// </summary>
    public static void Changes(object target, System.Collections.Generic.IEnumerable<string> fields)
    {
        foreach (var field in fields)
        {
            if (target is PageElement page)
            {
                if (field == Localized.Strings.SourceProperty()) PageSource(page, page.Source);
                if (field == Localized.Strings.AudioSourceProperty()) File(page.AudioSource, Localized.Strings.AudioKind());
                if (field == Localized.Strings.FramesProperty()) foreach (var frame in page.Frames) File(frame, Localized.Strings.ImageKind());
                if (field == Localized.Strings.GalleryItemsProperty()) foreach (var item in page.GalleryItems) File(item.SourcePath, Localized.Strings.ImageKind());
            }
            if (target is SceneElement element)
            {
                if (field == Localized.Strings.SourcePathProperty()) HotspotSource(element.Type, element.SourcePath);
                if (field == Localized.Strings.AssetsProperty()) foreach (var item in element.Assets) File(item.SourcePath, Localized.Strings.ImageKind());
            }
            if (target is SceneAudio audio && field == Localized.Strings.SourcePathProperty()) File(audio.SourcePath, Localized.Strings.AudioKind());
            if (field == Localized.Strings.IconPathProperty() || field == Localized.Strings.VideoPosterProperty() || field == Localized.Strings.CoverImagePathProperty() || field == Localized.Strings.ImagePathProperty() || field == Localized.Strings.PanoramaPathProperty())
                File(target.GetType().GetProperty(field)?.GetValue(target) as string ?? Localized.Strings.Empty(), Localized.Strings.ImageKind());
            if (target is TourProject project && field == Localized.Strings.UserHotspotIconsProperty()) foreach (var path in project.UserHotspotIcons) File(path, Localized.Strings.ImageKind());
        }
    }

    public static void Picked(string path, string filter)
    {
        // The filter uses the dialog form "description|patterns". With "Images|*.png;*.jpg", the
        // path a.PNG passes because "*.png" trimmed to ".png" ends it, ignoring case. A filter
        // with no second segment yields no patterns and always throws.
        var patterns = filter.Split('|').ElementAtOrDefault(1)?.Split(';') ?? [];
        if (!patterns.Any(p => p == Localized.Strings.AllFilesFilterPattern() || path.EndsWith(p.TrimStart('*'), StringComparison.OrdinalIgnoreCase))) throw new InvalidDataException(Localized.Strings.FileDoesNotMatchFilter());
        var extension = Path.GetExtension(path).ToLowerInvariant();
        // After the filter passes, the extension picks the kind. An extension outside every list
        // gets no content validation.
        if (ImageExtensions.Contains(extension)) File(path, Localized.Strings.ImageKind()); else if (VideoExtensions.Contains(extension)) File(path, Localized.Strings.VideoKind()); else if (AudioExtensions.Contains(extension)) File(path, Localized.Strings.AudioKind()); else if (extension == Localized.Strings.GlbExtension()) File(path, Localized.Strings.ModelKind());
    }
}
