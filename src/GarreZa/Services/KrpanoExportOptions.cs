namespace GarreZa.Services;

/// <summary>
/// Export options for the krpano export pipeline.
/// </summary>
public sealed record KrpanoExportOptions(
    bool EditorMode = false,
    string? InitialSceneId = null,
    ExportPermit? Permit = null,
    bool AllowNonEmpty = false,
    long EditingExpiry = 0);
