using GarreZa.Models;

namespace GarreZa.Services;

public static class ProjectPackage
{
    public static string Create(TourProject project, string destination, IProgress<string>? progress) => throw new NotImplementedException();
}
