/*
 * Writes a project as a krpano tour folder. Export checks the target folder and redeems the export
 * permit, copies the viewer template, and writes tour.xml with one scene element per scene. It
 * then adds the template's HTML page as the entry file. Scene, hotspot and page-element builders
 * pass every path through Media: a local file is placed in the media folder by SceneCover.Export,
 * which watermarks JPEG and PNG images when the export has no permit and is not in editor mode,
 * and any other path is written unchanged. WebPageAssets copies whole web page roots,
 * FileHashCache stores files under their content hash, and StandaloneLauncher adds a macOS
 * launcher.
 */
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Xml.Linq;
using App.Resources;
using GarreZa.Models;

namespace GarreZa.Services;

/// <summary>Writes a project as a krpano tour: tour.xml, the viewer template and a media folder.</summary>
public static class KrpanoExporter
{
    private static readonly string[] Faces = { "f", "r", "b", "l", "u", "d" };

    /// <summary>
    /// Throws before writing anything when a user-chosen folder is not empty or the permit does not
    /// match. Afterwards it creates the folder and overwrites files in it.
    /// </summary>
    public static void Export(TourProject project, string folder, string? resources, KrpanoExportOptions options)
    {
        // Made absolute before both checks, so the permit is matched against the same folder
        // however the caller spelled the path.
        folder = Path.GetFullPath(folder);
        // Editor mode rebuilds the preview service's own folder, so only a user-chosen folder has
        // to be empty.
        if (!options.EditorMode && !options.AllowNonEmpty && Directory.Exists(folder) && Directory.EnumerateFileSystemEntries(folder).Any())
            throw new IOException("导出文件夹不为空，请选择空文件夹或确认覆盖。");
        // The permit is redeemed only after every refusal above, so a refused export keeps it.
        if (options.Permit != null && !options.Permit.TryRedeem(project, folder))
            throw new InvalidOperationException("你的购买记录与当前导出作业不匹配，请重新执行导出。");
        // Only a user export without a permit is watermarked; editor previews and paid exports are
        // not.
        bool watermark = !options.EditorMode && options.Permit == null;
        // The media folder is created even when the tour uses no local files.
        string media = Path.Combine(folder, ResourceStrings.LoadString144());
        Directory.CreateDirectory(media);
        // The template is copied only when the resources folder holds tour.html. It is copied
        // before tour.xml is written, so the generated tour.xml replaces any file of that name
        // from the template.
        if (resources != null && File.Exists(Path.Combine(resources, ApplicationBranding.HtmlViewerFile)))
            CopyFolder(resources, folder);

        // The requested initial scene wins, then the one flagged as start scene, then the first.
        // With no scenes there is no start, and the onstart attribute is left out.
        var start = project.Scenes.FirstOrDefault(scene => scene.Id == options.InitialSceneId)
                    ?? project.Scenes.FirstOrDefault(scene => scene.IsStartScene) ?? project.Scenes.FirstOrDefault();
        var tour = new XElement("krpano", new XAttribute("title", project.Name));
        if (start != null) tour.Add(new XAttribute("onstart", $"loadscene({SceneName(start.Id)}, null, MERGE);"));
        // Only editor-mode tours carry the editing expiry.
        if (options.EditorMode) tour.Add(new XAttribute("editingexpiry", options.EditingExpiry));
        // Without a resources folder the default icon is null, and a hotspot with no icon of its
        // own gets an empty url.
        string? defaultIcon = resources == null ? null : Path.Combine(resources, ResourceStrings.LoadString152(), ResourceStrings.LoadString153());
        foreach (var scene in project.Scenes)
            tour.Add(BuildScene(scene, folder, media, defaultIcon, watermark));
        // XDocument.ToString writes the XML without a declaration line.
        File.WriteAllText(Path.Combine(folder, "tour.xml"), new XDocument(tour).ToString());
        // The entry file is the template's HTML page unless the template already holds it.
        string entry = Path.Combine(folder, ApplicationBranding.TourEntryFileName);
        // An entry file that the template already provided is kept; otherwise it is a copy of
        // tour.html, and with neither file there is no entry.
        if (!File.Exists(entry) && File.Exists(Path.Combine(folder, ApplicationBranding.HtmlViewerFile)))
            File.Copy(Path.Combine(folder, ApplicationBranding.HtmlViewerFile), entry);
    }

    /// <summary>
    /// Builds a scene element with view, image, hotspots, sounds, effect, masks, sand table and
    /// page data, in that order.
    /// </summary>
    private static XElement BuildScene(TourScene scene, string folder, string media, string? defaultIcon, bool watermark)
    {
        var view = scene.InitialView;
        var element = new XElement("scene",
            new XAttribute("name", SceneName(scene.Id)), new XAttribute("title", scene.Name),
            new XAttribute("thumburl", SceneCover.Export(scene.ThumbnailPath, media, watermark)),
            new XElement("view", new XAttribute("hlookat", view.HlookAt), new XAttribute("vlookat", view.VlookAt),
                new XAttribute("fov", view.Fov), new XAttribute("fovmin", view.FovMin), new XAttribute("fovmax", view.FovMax),
                new XAttribute("limitview", "range"), new XAttribute("vlookatmin", scene.ViewLimit.VAovMin),
                new XAttribute("vlookatmax", scene.ViewLimit.VAovMax)),
            BuildImage(scene, folder, media, watermark));
        // Hotspots keep the project's order in the XML.
        foreach (var item in scene.Elements)
            element.Add(BuildHotspot(item, media, defaultIcon, watermark));
        // Music is written before voice-over. A sound is written only when its file exists, and
        // audio is never watermarked.
        foreach (var (name, audio) in new[] { ("music", scene.BackgroundMusic), ("voiceover", scene.VoiceOver) })
            if (File.Exists(audio.SourcePath))
                element.Add(new XElement("sound", new XAttribute("name", name), new XAttribute("url", Media(audio.SourcePath, media, false)),
                    new XAttribute("autoplay", audio.AutoPlay), new XAttribute("loop", audio.Loop), new XAttribute("volume", audio.Volume),
                    new XAttribute("left", audio.IconLeft), new XAttribute("top", audio.IconTop)));
        // Legacy means no particles, so no effect element is written.
        if (scene.Effects.Particles != ParticlePreset.Legacy)
            element.Add(new XElement("effect", new XAttribute("particles", scene.Effects.Particles)));
        // Sky mask before ground mask, each only when its image exists; the kind is written in
        // lower case.
        foreach (var mask in new[] { scene.SkyMask, scene.GroundMask })
            if (File.Exists(mask.ImagePath))
                element.Add(new XElement("mask", new XAttribute("kind", mask.Kind.ToString().ToLowerInvariant()),
                    new XAttribute("url", Media(mask.ImagePath, media, watermark))));
        // The sand table is written only when its image exists; each spot links by scene name,
        // whether or not that scene is in the project.
        var table = scene.SandTable;
        if (File.Exists(table.ImagePath))
            element.Add(new XElement("sandtable", new XAttribute("url", Media(table.ImagePath, media, watermark)),
                new XAttribute("left", table.Left), new XAttribute("top", table.Top), new XAttribute("scale", table.Scale),
                new XAttribute("angle", table.Angle),
                table.Spots.Select(spot => new XElement("spot", new XAttribute("linkedscene", SceneName(spot.TargetSceneId)),
                    new XAttribute("left", spot.Left), new XAttribute("top", spot.Top)))));
        // Page elements travel as JSON in a CDATA data element named after the scene id. The
        // WebPageAssets instance is created per scene.
        if (scene.PageElements.Count > 0)
            element.Add(new XElement("data", new XAttribute("name", "pageelements_" + scene.Id),
                new XCData(BuildPageElementsJson(scene, media, new WebPageAssets(media), watermark))));
        return element;
    }

    /// <summary>The cube tiles when the scene has them, else the panorama itself, or the model of a 3D scene.</summary>
    private static XElement BuildImage(TourScene scene, string folder, string media, bool watermark)
    {
        // A 3D scene's model goes in a depthmap, never watermarked. The scale is a percentage, so
        // 150 becomes 1.5.
        if (scene.Is3D)
            return new XElement("image", new XElement("depthmap", new XAttribute("url", Media(scene.World3D.SourcePath, media, false)),
                new XAttribute("rendermode", "3dmodel"), new XAttribute("scale", scene.World3D.Scale / 100)));
        // Without tiles the panorama is a single sphere image.
        if (!SceneTileRecovery.HasTiles(scene))
            return new XElement("image", new XElement("sphere", new XAttribute("url", Media(scene.PanoramaPath, media, watermark))));
        // Tiles go to media/tiles-<scene id>, copied as they are or through the watermarker.
        string tiles = "tiles-" + scene.Id, target = Path.Combine(media, tiles), prefix = ProductAssetReferencer.MediaPrefix + tiles + "/";
        if (watermark) AppHost.WatermarkExporter.WatermarkDirectory(scene.PanoramaTileFolder, target);
        else CopyFolder(scene.PanoramaTileFolder, target);
        string tourXml = Path.Combine(scene.PanoramaTileFolder, "tour.xml");
        // Without the tiling tool's tour.xml, each face is expected as a single file named by
        // krpano's %s face placeholder.
        if (!File.Exists(tourXml))
            return new XElement("image", new XElement("cube", new XAttribute("url", prefix + "%s.jpg")));
        // The tool's levels name the face %i, the row %y and the column %c (padded: %0y, %0c);
        // krpano calls them %s, %v and %h. The first tiles_size value is the tile edge and the rest
        // the level sizes.
        var cube = XDocument.Load(tourXml).Descendants("scene").First().Element("cube")!;
        // One cube element per level. A tile_path of %i/%0y_%0c.jpg becomes %s/%0v_%0h.jpg; %y
        // cannot match inside %0y, so the order of replacements is harmless. With no tiles_size,
        // multires falls back to tile_size and size, which each default to 512, giving 512,512.
        return new XElement("image", cube.Descendants("level").Select(level => new XElement("cube",
            new XAttribute("url", prefix + ((string?)level.Attribute("tile_path") ?? "").Replace("%i", "%s").Replace("%y", "%v").Replace("%c", "%h").Replace("%0y", "%0v").Replace("%0c", "%0h")),
            new XAttribute("multires", (string?)level.Attribute("tiles_size") ??
                ((int?)cube.Attribute("tile_size") ?? 512) + "," + ((int?)cube.Attribute("size") ?? 512)))));
    }

    /// <summary>
    /// Builds a hotspot element: a point hotspot gets an icon url and a polygon hotspot gets point
    /// elements, and a linked scene takes precedence over a web address.
    /// </summary>
    private static XElement BuildHotspot(SceneElement item, string media, string? defaultIcon, bool watermark)
    {
        // A blank icon path falls back to the template's default icon.
        string icon = string.IsNullOrWhiteSpace(item.IconPath) ? defaultIcon ?? "" : item.IconPath;
        var hotspot = new XElement("hotspot", new XAttribute("name", "hs_" + item.Id), new XAttribute("tooltip", item.Name),
            new XAttribute("type", item.Type), new XAttribute("ath", item.Ath), new XAttribute("atv", item.Atv));
        // A polygon hotspot has no icon url; its shape comes from the point elements.
        if (item.Polygon.Count == 0) hotspot.Add(new XAttribute("url", Media(icon, media, watermark)));
        foreach (var point in item.Polygon)
            hotspot.Add(new XElement("point", new XAttribute("ath", point.HorizontalAngle), new XAttribute("atv", point.VerticalAngle)));
        // Zero or negative sizes are left out, so the viewer uses the icon's own size.
        if (item.IconWidth > 0) hotspot.Add(new XAttribute("width", item.IconWidth));
        if (item.IconHeight > 0) hotspot.Add(new XAttribute("height", item.IconHeight));
        // A frame strip shows its first frame; the viewer steps through the rest.
        if (item.Polygon.Count == 0 && HotspotAnimation.Resolve(item) is { } strip)
            hotspot.Add(new XAttribute("crop", $"0|0|{strip.FrameWidth}|{strip.FrameHeight}"), new XAttribute("frames", strip.FrameCount),
                new XAttribute("framevertical", strip.Vertical));
        // A linked scene overrides any URL. Apostrophes in the URL become %27 so they cannot close
        // the quoted openurl argument.
        if (item.TargetSceneId.Length > 0)
            hotspot.Add(new XAttribute("linkedscene", SceneName(item.TargetSceneId)),
                new XAttribute("onclick", $"loadscene({SceneName(item.TargetSceneId)}, null, MERGE, {Transition(item.SwitchType)});"));
        else if (item.Url.Length > 0)
            hotspot.Add(new XAttribute("onclick", $"openurl('{item.Url.Replace("'", "%27")}', {(item.OpenInNewWindow ? "_blank" : "_self")});"));
        // Text and media are written only when set; every asset is written, with its caption.
        if (item.Text.Length > 0) hotspot.Add(new XAttribute("text", item.Text));
        if (item.SourcePath.Length > 0) hotspot.Add(new XAttribute("media", Media(item.SourcePath, media, watermark)));
        foreach (var asset in item.Assets)
            hotspot.Add(new XElement("asset", new XAttribute("url", Media(asset.SourcePath, media, watermark)), new XAttribute("caption", asset.Caption)));
        return hotspot;
    }

    /// <summary>
    /// Maps a switch type to a krpano blend for loadscene; any other value gets a plain one-second
    /// blend.
    /// </summary>
    private static string Transition(HotspotSwitchType type) => type switch
    {
        HotspotSwitchType.Zoom => "ZOOMBLEND(1.0, 2.0)",
        HotspotSwitchType.Black => "COLORBLEND(1.0, 0x000000)",
        HotspotSwitchType.White => "COLORBLEND(1.0, 0xFFFFFF)",
        HotspotSwitchType.RightToLeft => "SLIDEBLEND(1.0, 180)",
        HotspotSwitchType.Diagonal => "SLIDEBLEND(1.0, 135)",
        HotspotSwitchType.Circle => "OPENBLEND(1.0, 0.0, 0.2, 0.0)",
        HotspotSwitchType.Horizontal => "OPENBLEND(1.0, 1.0, 0.2, 0.0)",
        HotspotSwitchType.Ellipse => "OPENBLEND(1.0, 0.5, 0.3, 0.0)",
        _ => "BLEND(1.0)"
    };

    /// <summary>
    /// Scene names are prefixed so the same mapping is used for every scene reference and link.
    /// </summary>
    private static string SceneName(string id) => "scene_" + id;

    /// <summary>A local file becomes a media reference, images watermarked when asked; anything else (a web address) stays as given.</summary>
    private static string Media(string path, string media, bool watermark) =>
        File.Exists(path)
            ? SceneCover.Export(path, media, watermark && Path.GetExtension(path).ToLowerInvariant() is ".jpg" or ".jpeg" or ".png")
            : path;

    /// <summary>
    /// Serializes the page elements with default options, so the JSON keys are the property names.
    /// It then rewrites the path fields of each node. Zip pairs each element with its node by
    /// index.
    /// </summary>
    public static string BuildPageElementsJson(TourScene scene, string mediaFolder, WebPageAssets webPages, bool watermark = false)
    {
        var pages = JsonSerializer.SerializeToNode(scene.PageElements)!.AsArray();
        foreach (var (page, node) in scene.PageElements.Zip(pages))
        {
            // A local web page that exists is copied with its whole root folder; any other source
            // goes through Media.
            node!["Source"] = page.Kind == PageElementKind.Web && page.WebSourceKind == WebSourceKind.Local && File.Exists(page.Source)
                ? webPages.Include(page.WebRootPath, page.Source)
                : Media(page.Source, mediaFolder, watermark);
            // Audio is never watermarked.
            node["AudioSource"] = Media(page.AudioSource, mediaFolder, false);
            // The frame list is replaced by a new array of media references in the same order.
            node["Frames"] = new JsonArray(page.Frames.Select(frame => (JsonNode?)Media(frame, mediaFolder, watermark)).ToArray());
            foreach (var (item, itemNode) in page.GalleryItems.Zip(node["GalleryItems"]!.AsArray()))
                itemNode!["SourcePath"] = Media(item.SourcePath, mediaFolder, watermark);
        }
        return pages.ToJsonString();
    }

    /// <summary>
    /// Copies every file below source into the matching place under target, overwriting existing
    /// files; empty folders are not created.
    /// </summary>
    internal static void CopyFolder(string source, string target)
    {
        foreach (var file in Directory.EnumerateFiles(source, "*", SearchOption.AllDirectories))
        {
            var destination = Path.Combine(target, Path.GetRelativePath(source, file));
            Directory.CreateDirectory(Path.GetDirectoryName(destination)!);
            File.Copy(file, destination, true);
        }
    }
}

/// <summary>Copies each local web page's root folder into the media folder once per export.</summary>
public sealed class WebPageAssets(string mediaFolder)
{
    /// <summary>
    /// Maps a web root's full path to its folder name in the media folder.
    /// </summary>
    private readonly Dictionary<string, string> copied = new();

    /// <summary>Returns the page's reference inside its copied root; without a root the page's own folder is the root.</summary>
    public string Include(string rootPath, string pagePath)
    {
        // A blank root falls back to the page's own folder, and both cases are made absolute so
        // one root always gives one key.
        string root = Path.GetFullPath(string.IsNullOrWhiteSpace(rootPath) ? Path.GetDirectoryName(Path.GetFullPath(pagePath))! : rootPath);
        if (!copied.TryGetValue(root, out var name))
        {
            // The folder name comes from the first 16 hex digits of the SHA-256 of the root's
            // path, not its contents, so the same root always maps to the same folder.
            name = "web-" + Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(root)))[..16].ToLowerInvariant();
            KrpanoExporter.CopyFolder(root, Path.Combine(mediaFolder, name));
            copied[root] = name;
        }
        // Each segment of the page's path inside the root is escaped, so sub dir/index.html
        // becomes sub%20dir/index.html.
        return ProductAssetReferencer.MediaPrefix + name + "/" +
               string.Join('/', Path.GetRelativePath(root, Path.GetFullPath(pagePath)).Split(Path.DirectorySeparatorChar).Select(Uri.EscapeDataString));
    }
}

/// <summary>Media files are named by their content hash, so a file used many times is copied once.</summary>
public static class FileHashCache
{
    // Hashes are kept per path, size and write time, so an unchanged file is not read again.
    private static readonly Dictionary<(string, long, DateTime), string> Hashes = new();

    /// <summary>
    /// Copies a file into the media folder under its content hash plus lower-case extension, and
    /// returns that name.
    /// </summary>
    public static string CacheFile(string source, string mediaFolder)
    {
        var info = new FileInfo(source);
        // A change in size or write time gives a new key, so an edited file is hashed again.
        var key = (info.FullName, info.Length, info.LastWriteTimeUtc);
        string? hash;
        lock (Hashes)
            Hashes.TryGetValue(key, out hash);
        // Hashing happens outside the lock, so two threads may both hash the same file; they store
        // the same value.
        if (hash == null)
        {
            using (var stream = info.OpenRead())
                hash = Convert.ToHexString(SHA256.HashData(stream)).ToLowerInvariant();
            lock (Hashes) Hashes[key] = hash;
        }
        string name = hash + info.Extension.ToLowerInvariant();
        Directory.CreateDirectory(mediaFolder);
        // An existing file with that name already has this content, so it is not copied again.
        if (!File.Exists(Path.Combine(mediaFolder, name))) File.Copy(source, Path.Combine(mediaFolder, name));
        return name;
    }
}

/// <summary>
/// Gives the media folder name with a trailing slash, which tour references prepend to file names.
/// </summary>
public static class ProductAssetReferencer
{
    /// <summary>The media folder as the tour's pages and XML refer to it.</summary>
    public static string MediaPrefix => ResourceStrings.LoadString144() + "/";
}

/// <summary>
/// Copies the macOS launcher into an export folder.
/// </summary>
public static class StandaloneLauncher
{
    /// <summary>Puts the macOS launcher (an app folder or a single file) into the export folder.</summary>
    public static void ExportMac(string folder, string launcher)
    {
        // The trailing separator is trimmed so GetFileName of an app folder path ending in a slash
        // still returns the folder's name.
        string target = Path.Combine(folder, Path.GetFileName(Path.TrimEndingDirectorySeparator(launcher)));
        if (Directory.Exists(launcher)) KrpanoExporter.CopyFolder(launcher, target);
        else File.Copy(launcher, target, true);
    }
}
