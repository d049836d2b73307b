using GarreZa.Models;

namespace GarreZa.Services;

public static class ProjectResources
{
    public static bool IsRemote(string path) => throw new NotImplementedException();
    public static void Map(TourProject project, Func<string, string> file, Func<string, string> folder, object? a, object? b) => throw new NotImplementedException();
}
