using System.IO.Compression;
using GarreZa.Models;

namespace GarreZa.Services;

/// <summary>
/// A package is a zip file: the project as project.json at its root and every local file or
/// folder it refers to under files/. The packed project's paths are relative to project.json,
/// which ProjectStore.Load resolves, so the unpacked project.json opens as it is.
/// </summary>
public static class ProjectPackage
{
    public static string Create(TourProject project, string destination, IProgress<string>? progress)
    {
        destination = Path.GetFullPath(destination);
        Directory.CreateDirectory(Path.GetDirectoryName(destination)!);
        using var archive = new ZipArchive(File.Create(destination), ZipArchiveMode.Create);
        var packed = new Dictionary<string, string>();
        string Pack(string path, bool folder)
        {
            if (string.IsNullOrWhiteSpace(path) || ProjectResources.IsRemote(path)) return path;
            path = Path.GetFullPath(path);
            if (packed.TryGetValue(path, out var entry)) return entry;
            entry = packed[path] = "files/" + packed.Count + "-" + Path.GetFileName(Path.TrimEndingDirectorySeparator(path));
            foreach (var source in folder ? Directory.EnumerateFiles(path, "*", SearchOption.AllDirectories) : [path])
            {
                progress?.Report(source);
                var name = folder ? entry + "/" + Path.GetRelativePath(path, source).Replace('\\', '/') : entry;
                archive.CreateEntryFromFile(source, name);
            }
            return entry;
        }
        ProjectResources.Map(project, path => Pack(path, false), path => Pack(path, true), null, null);
        using (var writer = new StreamWriter(archive.CreateEntry("project.json").Open()))
            writer.Write(ProjectStore.Snapshot(project));
        return destination;
    }
}
