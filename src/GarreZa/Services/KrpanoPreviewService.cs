using GarreZa.Models;

namespace GarreZa.Services;

/// <summary>
/// Builds a krpano preview of the tour: exports the project into a temp folder whose
/// tour entry file the shell then opens.
/// </summary>
public sealed class KrpanoPreviewService : IDisposable
{
    /// <summary>Temp folder holding the exported tour, swept on dispose.</summary>
    public string PreviewFolder { get; } = Path.Combine(
        Path.GetTempPath(), ApplicationBranding.BuildVariant, "preview", Guid.NewGuid().ToString("N"));

    /// <summary>
    /// The per-instance GUID keeps concurrent previews in separate folders.
    /// </summary>
    public KrpanoPreviewService() => Directory.CreateDirectory(PreviewFolder);

    /// <summary>Exports the project (first scene first, no export watermark) and
    /// returns the path to the preview's tour.xml.</summary>
    /// <param name="project">The in-editor project.</param>
    /// <param name="firstSceneId">Scene to start the preview on; empty keeps the project's own order.</param>
    public string BuildPreview(TourProject project, string firstSceneId, long editingExpiry = 0)
    {
        // Creating an existing folder does nothing; this restores it if it was removed after
        // construction.
        Directory.CreateDirectory(PreviewFolder);
        var resources = LocateResources();
        KrpanoExporter.Export(
            FirstSceneFirst(project, firstSceneId), PreviewFolder, resources,
            new KrpanoExportOptions(true, firstSceneId, null, false, editingExpiry));
        return Path.Combine(PreviewFolder, ApplicationBranding.TourEntryFileName);
    }

    /// <summary>Reorders a copy of the project so the requested scene leads. Returns the
    /// project unchanged when no scene is given.</summary>
    private static TourProject FirstSceneFirst(TourProject project, string firstSceneId)
    {
        if (string.IsNullOrWhiteSpace(firstSceneId))
            return project;
        // Sorting on a bool puts true first, and OrderBy is stable, so the chosen scene leads and
        // the rest keep their order. An unknown id leaves the order unchanged; duplicate ids all
        // lead.
        var ordered = project.Scenes
            .OrderByDescending(s => s.Id == firstSceneId)
            .ToList();
        // Only the Scenes list is new, so the editor project's own order is untouched; the other
        // members are passed as they stand.
        return new TourProject
        {
            Name = project.Name,
            StartSceneLittlePlanet = project.StartSceneLittlePlanet,
            UserHotspotIcons = project.UserHotspotIcons,
            Groups = project.Groups,
            Scenes = ordered,
            Library = project.Library,
            FilePath = project.FilePath,
        };
    }

    /// <summary>Locates the krpano resources under the runtime's resources root;
    /// null when there are none.</summary>
    private static string? LocateResources()
    {
        var candidate = Path.Combine(PlatformRuntime.ResourcesRoot, ApplicationBranding.KrpanoResourcesFolder);
        // The folder counts only when the HTML viewer file is present; otherwise the exporter gets
        // null.
        return File.Exists(Path.Combine(candidate, ApplicationBranding.HtmlViewerFile)) ? candidate : null;
    }

    public void Dispose()
    {
        // Only IO and access errors are caught and logged, so Dispose does not throw for them, and
        // the folder may remain.
        try { if (Directory.Exists(PreviewFolder)) Directory.Delete(PreviewFolder, recursive: true); }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            Console.Error.WriteLine("[preview] temp folder not removed: " + ex.GetType().Name);
        }
    }
}
