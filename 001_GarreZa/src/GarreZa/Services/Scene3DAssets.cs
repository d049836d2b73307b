namespace GarreZa.Services;

public static class Scene3DAssets
{
    public static bool IsModel(string path) => throw new NotImplementedException();
    public static void Validate(string path) => throw new NotImplementedException();
}
