using System;
using System.IO;
using System.Linq;
using System.Text;
using GarreZa.Models;

namespace GarreZa.Services;

public static class PanoramaInput
{
    public static void ValidateFile(string path, bool panorama = true)
    {
        using var stream = File.OpenRead(path);
        using var codec = SkiaSharp.SKCodec.Create(stream) ?? throw new InvalidDataException(Localized.Strings.FH());
        if (panorama) ValidateSize(codec.Info.Width, codec.Info.Height);
        if (panorama && codec.FrameCount > 1) throw new InvalidDataException(Localized.Strings.Fh());
        // Decoding every pixel catches files whose header parses but whose body is damaged.
        using var bitmap = new SkiaSharp.SKBitmap(codec.Info.Width, codec.Info.Height, SkiaSharp.SKColorType.Bgra8888, SkiaSharp.SKAlphaType.Premul);
        if (codec.GetPixels(bitmap.Info, bitmap.GetPixels()) != SkiaSharp.SKCodecResult.Success) throw new InvalidDataException(Localized.Strings.FI());
    }

    public static void ValidateSize(int width, int height)
    {
        // The width is widened to long so that height * 2 cannot overflow; only an exact 2:1 ratio
        // with a height of at least 2 passes.
        if (height < 2 || width != height * 2L)
            throw new InvalidDataException($"{Localized.Strings.Fi()}{width}{Localized.Strings.FJ()}{height}{Localized.Strings.Fj()}");
    }
}

public static class MediaInput
{
    private static readonly string[] ImageExtensions = [Localized.Strings.fh(), Localized.Strings.fI(), Localized.Strings.aH(), Localized.Strings.fi(), Localized.Strings.o(), Localized.Strings.fJ()];
    private static readonly string[] VideoExtensions = [Localized.Strings.Fq(), Localized.Strings.FR(), Localized.Strings.Fr(), Localized.Strings.Fu()];
    private static readonly string[] AudioExtensions = [Localized.Strings.Ft(), Localized.Strings.FS(), Localized.Strings.FT(), Localized.Strings.Fs(), Localized.Strings.FU(), Localized.Strings.FV()];

    public static void File(string path, string kind)
    {
        // An empty or blank path means there is no file set, and it is accepted.
        if (string.IsNullOrWhiteSpace(path)) return;
        var extension = System.IO.Path.GetExtension(path).ToLowerInvariant();
        // Kinds compare by value through guards; an unknown kind throws, so nothing passes
        // unchecked.
        string[] allowed = kind switch
        {
            _ when kind == Localized.Strings.CG() => ImageExtensions,
            _ when kind == Localized.Strings.FK() => VideoExtensions,
            _ when kind == Localized.Strings.Fk() => AudioExtensions,
            _ when kind == Localized.Strings.FL() => VideoExtensions.Concat([Localized.Strings.o()]).ToArray(),
            _ when kind == Localized.Strings.FM() => ImageExtensions.Concat([Localized.Strings.O()]).ToArray(),
            _ when kind == Localized.Strings.Fl() => [Localized.Strings.O()],
            _ when kind == Localized.Strings.Fm() => [Localized.Strings.FN(), Localized.Strings.Fn()],
            _ => throw new ArgumentException(Localized.Strings.FO()) // 未知类型必须失败关闭
        };
        // The extension is checked first, so a disallowed type fails before any file access.
        if (!allowed.Contains(extension)) throw new InvalidDataException(Localized.Strings.Fo() + string.Join(Localized.Strings.FP(), allowed));
        if (!System.IO.File.Exists(path)) throw new FileNotFoundException(Localized.Strings.Fp() + path);
        var info = new FileInfo(path);
        if (info.Length == 0) throw new InvalidDataException(Localized.Strings.FQ());
        // This extension is checked by its own validator, not by a signature.
        if (extension == Localized.Strings.O()) { HotspotLibrary.ValidateGlb(path); return; }
        // Images go through a full decode without the 2:1 rule, which only panoramas need.
        if (ImageExtensions.Contains(extension)) { PanoramaInput.ValidateFile(path, false); return; }
        // Files of this kind are accepted on their extension alone.
        if (kind == Localized.Strings.Fm()) return;
        using var file = System.IO.File.OpenRead(path);
        // A single read may return fewer than 32 bytes; `At` checks against `read`, so short files
        // fail the match instead of throwing.
        var header = new byte[32]; var read = file.Read(header);
        bool signature = extension switch
        {
            _ when extension == Localized.Strings.Fq() || extension == Localized.Strings.FR() || extension == Localized.Strings.Fs() => At(4, Localized.Strings.Fv(), header, read),
            _ when extension == Localized.Strings.Fr() => At(4, Localized.Strings.Fv(), header, read) || At(4, Localized.Strings.FW(), header, read) || At(4, Localized.Strings.Fw(), header, read) || At(4, Localized.Strings.FX(), header, read),
            _ when extension == Localized.Strings.Fu() => read >= 4 && header[0] == 0x1A && header[1] == 0x45 && header[2] == 0xDF && header[3] == 0xA3,
            _ when extension == Localized.Strings.FS() => At(0, Localized.Strings.Fx(), header, read) && At(8, Localized.Strings.FY(), header, read),
            _ when extension == Localized.Strings.FT() => At(0, Localized.Strings.Fy(), header, read),
            _ when extension == Localized.Strings.FV() => At(0, Localized.Strings.FZ(), header, read),
            _ when extension == Localized.Strings.Ft() => At(0, Localized.Strings.Fz(), header, read) || (read >= 2 && header[0] == 0xFF && (header[1] & 0xE0) == 0xE0),
            _ when extension == Localized.Strings.FU() => At(0, Localized.Strings.fA(), header, read) || (read >= 2 && header[0] == 0xFF && (header[1] & 0xF6) == 0xF0),
            _ => false
        };
        if (!signature) throw new InvalidDataException(Localized.Strings.fa());
    }

    private static bool At(int offset, string value, byte[] bytes, int read)
        => read >= offset + value.Length && Encoding.ASCII.GetString(bytes, offset, value.Length) == value;

    public static void PageSource(PageElement page, string path)
    {
        // Remote web pages and text elements have no local file to check.
        if (page.Kind == PageElementKind.Web && page.WebSourceKind != WebSourceKind.Local || page.Kind == PageElementKind.Text) return;
        var file = path;
        var type = page.Kind switch
        {
            PageElementKind.Video => Localized.Strings.FK(),
            PageElementKind.DigitalHuman => Localized.Strings.FL(),
            PageElementKind.Movable => Localized.Strings.FM(),
            PageElementKind.Model3D => Localized.Strings.Fl(),
            PageElementKind.Web => Localized.Strings.Fm(),
            _ => Localized.Strings.CG()
        };
        File(file, type);
    }

    public static void HotspotSource(SceneElementType type, string path)
    {
        var file = path;
        var kind = type switch
        {
            SceneElementType.Model3D => Localized.Strings.Fl(),
            SceneElementType.Video => Localized.Strings.FK(),
            SceneElementType.Audio => Localized.Strings.Fk(),
            _ => Localized.Strings.CG()
        };
        File(file, kind);
    }

    public static void Changes(object target, System.Collections.Generic.IEnumerable<string> fields)
    {
        foreach (var field in fields)
        {
            if (target is PageElement page)
            {
                if (field == Localized.Strings.fB()) PageSource(page, page.Source);
                if (field == Localized.Strings.fb()) File(page.AudioSource, Localized.Strings.Fk());
                if (field == Localized.Strings.fC()) foreach (var frame in page.Frames) File(frame, Localized.Strings.CG());
                if (field == Localized.Strings.fc()) foreach (var item in page.GalleryItems) File(item.SourcePath, Localized.Strings.CG());
            }
            if (target is SceneElement scene)
            {
                if (field == Localized.Strings.fD()) HotspotSource(scene.Type, scene.SourcePath);
                if (field == Localized.Strings.fd()) foreach (var item in scene.Assets) File(item.SourcePath, Localized.Strings.CG());
            }
            if (target is SceneAudio audio && field == Localized.Strings.fD()) File(audio.SourcePath, Localized.Strings.Fk());
            // These fields are read by reflection as image paths; a missing or non-string property
            // becomes the empty string, which File accepts.
            if (field == Localized.Strings.fE() || field == Localized.Strings.fe() || field == Localized.Strings.fF() || field == Localized.Strings.ff() || field == Localized.Strings.fG())
                File(target.GetType().GetProperty(field)?.GetValue(target) as string ?? Localized.Strings.P(), Localized.Strings.CG());
            if (target is TourProject p && field == Localized.Strings.fg()) foreach (var path in p.UserHotspotIcons) File(path, Localized.Strings.CG());
        }
    }

    public static void Picked(string path, string filter)
    {
        // Patterns come from the second `|` segment of the filter; if there is none, there are no
        // patterns and every path is rejected.
        var patterns = filter.Split('|').ElementAtOrDefault(1)?.Split(';') ?? [];
        if (!patterns.Any(p => p == Localized.Strings.kB() || path.EndsWith(p.TrimStart('*'), StringComparison.OrdinalIgnoreCase))) throw new InvalidDataException(Localized.Strings.fH());
        var extension = System.IO.Path.GetExtension(path).ToLowerInvariant();
        // A path with none of the known extensions passes once it matches the filter.
        if (ImageExtensions.Contains(extension)) File(path, Localized.Strings.CG()); else if (VideoExtensions.Contains(extension)) File(path, Localized.Strings.FK()); else if (AudioExtensions.Contains(extension)) File(path, Localized.Strings.Fk()); else if (extension == Localized.Strings.O()) File(path, Localized.Strings.Fl());
    }
}
