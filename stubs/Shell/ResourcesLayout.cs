// Part of the desktop-shell stand-in: lays out the resources root that the host reads, copying
// each stand-in folder of stubs/resources to where the host looks it up. The tests lay out the
// same root with it.
using App.Resources;
using GarreZa.Services;

internal static class ResourcesLayout
{
    public static void Apply(string source, string resources)
    {
        var places = new Dictionary<string, string>
        {
            ["icons"] = Path.Combine(resources, ResourceStrings.LoadString147(), ResourceStrings.LoadString148()),
            ["krpanotools"] = Path.GetDirectoryName(PanoToolService.FindToolPath(resources))!,
            ["viewer"] = Path.Combine(resources, ResourceStrings.LoadString151()),
        };
        foreach (var (folder, target) in places)
        {
            var from = Path.Combine(source, folder);
            if (!Directory.Exists(from)) continue;
            foreach (var file in Directory.EnumerateFiles(from, "*", SearchOption.AllDirectories))
            {
                var destination = Path.Combine(target, Path.GetRelativePath(from, file));
                // A frame strip is named as the host looks for the animated sibling of its still.
                if (file.EndsWith(".strip.png", StringComparison.Ordinal))
                    destination = Path.Combine(target, Path.GetFileName(file)[..^".strip.png".Length] + ResourceStrings.LoadString169());
                // The pano tool script is copied under the name the host runs on this platform, executable.
                if (folder == "krpanotools")
                    destination = PanoToolService.FindToolPath(resources);
                // The viewer's blank hotspot image goes where the host looks for its default icon.
                if (file == Path.Combine(from, "hotspot.png"))
                    destination = Path.Combine(target, ResourceStrings.LoadString152(), ResourceStrings.LoadString153());
                Directory.CreateDirectory(Path.GetDirectoryName(destination)!);
                File.Copy(file, destination, true);
                if (folder == "krpanotools" && !OperatingSystem.IsWindows())
                    File.SetUnixFileMode(destination, File.GetUnixFileMode(destination) | UnixFileMode.UserExecute | UnixFileMode.GroupExecute | UnixFileMode.OtherExecute);
            }
        }
    }
}
