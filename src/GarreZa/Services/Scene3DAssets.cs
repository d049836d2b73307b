namespace GarreZa.Services;

public static class Scene3DAssets
{
    /// <summary>A .glb file (any letter case) becomes a 3D scene instead of a panorama.</summary>
    public static bool IsModel(string path) => Path.GetExtension(path).Equals(Localized.Strings.GlbExtension(), StringComparison.OrdinalIgnoreCase);
    public static void Validate(string path) => HotspotLibrary.ValidateGlb(path);
}
