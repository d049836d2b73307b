/*
 * Turns a TourProject into indented JSON and back, writing enums by their names. Load also records
 * the file's full path and, through ProjectResources.Map, makes relative resource paths absolute
 * against the file's folder. Save writes the snapshot and then records the path.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using GarreZa.Models;

namespace GarreZa.Services;

/// <summary>Project files: a project is stored as its JSON snapshot.</summary>
public static class ProjectStore
{
    private static readonly JsonSerializerOptions Json = new() { WriteIndented = true, Converters = { new JsonStringEnumConverter() } };

    public static string Snapshot(TourProject project) => JsonSerializer.Serialize(project, Json);

    public static TourProject Restore(string snapshot) =>
        JsonSerializer.Deserialize<TourProject>(snapshot, Json) ?? throw new InvalidDataException("项目文件为空。");

    public static TourProject Load(string path)
    {
        var project = Restore(File.ReadAllText(path));
        project.FilePath = Path.GetFullPath(path);
        // Paths relative to the project file, as a package holds them, are made absolute.
        var folder = Path.GetDirectoryName(project.FilePath)!;
        // Blank, http(s) and rooted paths pass through unchanged; for example, files/0-a.jpg
        // beside /p/project.json becomes /p/files/0-a.jpg.
        string Resolve(string item) => string.IsNullOrWhiteSpace(item) || ProjectResources.IsRemote(item) || Path.IsPathRooted(item)
            ? item : Path.GetFullPath(Path.Combine(folder, item));
        ProjectResources.Map(project, Resolve, Resolve, null, null);
        return project;
    }

    public static void Save(TourProject project, string path)
    {
        path = Path.GetFullPath(path);
        Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        File.WriteAllText(path, Snapshot(project));
        // FilePath is set only after the write has succeeded.
        project.FilePath = path;
    }
}
