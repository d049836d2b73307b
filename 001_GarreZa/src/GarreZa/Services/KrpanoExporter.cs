using GarreZa.Models;

namespace GarreZa.Services;

public static class KrpanoExporter
{
    public static void Export(TourProject project, string folder, string? resources, KrpanoExportOptions options) => throw new NotImplementedException();
    public static string BuildPageElementsJson(TourScene scene, string mediaFolder, WebPageAssets webPages) => throw new NotImplementedException();
}

public sealed class WebPageAssets(string mediaFolder)
{
}

public static class FileHashCache
{
    public static string CacheFile(string source, string mediaFolder) => throw new NotImplementedException();
}

public static class ProductAssetReferencer
{
    public static string MediaPrefix => throw new NotImplementedException();
}

public static class StandaloneLauncher
{
    public static void ExportMac(string folder, string launcher) => throw new NotImplementedException();
}
