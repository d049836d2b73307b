using GarreZa.Models;

namespace GarreZa.Services;

/// <summary>The files and folders a project refers to.</summary>
public static class ProjectResources
{
    public static bool IsRemote(string path) =>
        Uri.TryCreate(path, UriKind.Absolute, out var uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);

    /// <summary>
    /// Passes every file path of the project to <paramref name="file"/> and every folder path to
    /// <paramref name="folder"/>, blank and remote ones included, and stores what they return. With
    /// a <paramref name="scene"/> only that scene is visited; <paramref name="progress"/> hears
    /// each path before it is mapped.
    /// </summary>
    public static void Map(TourProject project, Func<string, string> file, Func<string, string> folder, TourScene? scene, IProgress<string>? progress)
    {
        string File(string path) { progress?.Report(path); return file(path); }
        string Folder(string path) { progress?.Report(path); return folder(path); }
        if (scene is null) project.UserHotspotIcons = project.UserHotspotIcons.Select(File).ToList();
        foreach (var item in scene is null ? project.Scenes : [scene])
        {
            item.PanoramaPath = File(item.PanoramaPath);
            item.PanoramaTileFolder = Folder(item.PanoramaTileFolder);
            item.World3D.SourcePath = File(item.World3D.SourcePath);
            item.CoverImagePath = File(item.CoverImagePath);
            item.BackgroundMusic.SourcePath = File(item.BackgroundMusic.SourcePath);
            item.VoiceOver.SourcePath = File(item.VoiceOver.SourcePath);
            item.SkyMask.ImagePath = File(item.SkyMask.ImagePath);
            item.GroundMask.ImagePath = File(item.GroundMask.ImagePath);
            item.SandTable.ImagePath = File(item.SandTable.ImagePath);
            foreach (var element in item.Elements)
            {
                element.IconPath = File(element.IconPath);
                element.SourcePath = File(element.SourcePath);
                element.VideoPoster = File(element.VideoPoster);
                foreach (var asset in element.Assets) asset.SourcePath = File(asset.SourcePath);
            }
            foreach (var page in item.PageElements)
            {
                page.Source = File(page.Source);
                page.WebRootPath = Folder(page.WebRootPath);
                page.AudioSource = File(page.AudioSource);
                page.Frames = page.Frames.Select(File).ToList();
                foreach (var asset in page.GalleryItems) asset.SourcePath = File(asset.SourcePath);
            }
        }
    }
}
