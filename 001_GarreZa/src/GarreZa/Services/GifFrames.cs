namespace GarreZa.Services;

public static class GifFrames
{
    public static double DurationSeconds(string path) => throw new NotImplementedException();
}
