namespace GarreZa.Services;

/// <summary>What the video export renders: frame size (height is Width / 2), rate, language, audio and each scene.</summary>
public sealed class VideoExportSettings
{
    public int Width { get; set; } = 1920;
    public int FrameRate { get; set; } = 30;
    public bool UniformDuration { get; set; }
    public double Duration { get; set; } = 10;
    public string EncoderPath { get; set; } = "";
    public string Language { get; set; } = "";
    public bool IncludeAudio { get; set; } = true;
    public List<VideoSceneSettings> Scenes { get; set; } = new();
}

/// <summary>One scene's length and the page elements and hotspots composited into it.</summary>
public sealed class VideoSceneSettings
{
    public string SceneId { get; set; } = "";
    public double Duration { get; set; } = 10;
    public List<string> ElementIds { get; set; } = new();
}
