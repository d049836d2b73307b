namespace GarreZa.Models;

/// <summary>
/// A hotspot placed on the panorama. A new element has every list set, and the values that
/// HotspotLibrary.ResetContent copies from a fresh instance are its real defaults.
/// </summary>
public sealed class SceneElement
{
    public string Id { get; set; } = Guid.NewGuid().ToString("N");
    public string Name { get; set; } = "";
    public SceneElementType Type { get; set; }
    public string Group { get; set; } = "";
    public string IconPath { get; set; } = "";
    public HotspotIconAnimation? IconAnimation { get; set; }
    public double IconWidth { get; set; }
    public double IconHeight { get; set; }
    public double Ath { get; set; }
    public double Atv { get; set; }
    public List<PolygonPoint> Polygon { get; set; } = new();
    public string SourcePath { get; set; } = "";
    public string Url { get; set; } = "";
    public string Text { get; set; } = "";
    public string TargetSceneId { get; set; } = "";
    public HotspotSwitchType SwitchType { get; set; }
    public bool OpenInNewWindow { get; set; } = true;
    public double LinkWindowWidth { get; set; } = 80;
    public double LinkWindowHeight { get; set; } = 80;
    public bool LinkWindowPixels { get; set; }
    public List<HotspotAsset> Assets { get; set; } = new();
    public string VideoPoster { get; set; } = "";
    public bool VideoUseNetwork { get; set; }
    public List<PagePoint> ContentCorners { get; set; } = new();
    public double ContentRotation { get; set; }
    public double ContentWidth { get; set; }
    public double ContentHeight { get; set; }
    public bool ContentAspectLocked { get; set; } = true;
    public double MediaVolume { get; set; } = 1;
    public bool MediaLoop { get; set; }
    public bool PauseOtherMedia { get; set; }
    public double MediaStart { get; set; }
    public int FrameStart { get; set; }
    public double FrameRate { get; set; } = 12;
    public bool FrameAutoPlay { get; set; }
    public double ModelYaw { get; set; }
    public double ModelPitch { get; set; }
    public double ModelLight { get; set; } = 1;
    public string ModelBackground { get; set; } = "";
    public bool ModelTransparent { get; set; }
    public bool ModelAutoRotate { get; set; }
    public string FontFamily { get; set; } = "Segoe UI";
    public double FontSize { get; set; } = 24;
    public string TextColor { get; set; } = "#FFFFFFFF";
    public string BackgroundColor { get; set; } = "#FF000000";
    public double BackgroundOpacity { get; set; } = 0.35;
    public string CaptionPosition { get; set; } = "below";
    public double CaptionWidth { get; set; } = 100;
    public double CaptionHeight { get; set; } = 30;
    public string CaptionWritingMode { get; set; } = "horizontal";
    public string TextAlign { get; set; } = "left";
    public bool Bold { get; set; }
    public bool Italic { get; set; }
    public bool Underline { get; set; }
    public double LetterSpacing { get; set; }
    public double LineHeight { get; set; }
    public RichTextDocument? RichText { get; set; }
    public PresentationSettings? Presentation { get; set; }
    public List<LanguageText> Languages { get; set; } = new();
    public List<InteractionRule> Interactions { get; set; } = new();
    public List<SubtitleCue> Subtitles { get; set; } = new();
    public bool ChromaEnabled { get; set; }
    public string ChromaColor { get; set; } = "#FF00FF00";
    public double ChromaTolerance { get; set; } = 0.08;
    public double ChromaSoftness { get; set; } = 0.03;

    public override string ToString() => Name;
}

public sealed class HotspotAsset { public string SourcePath { get; set; } = ""; public string Caption { get; set; } = ""; }

/// <summary>
/// Background music or voice-over of a scene. IconLeft and IconTop place the player icon as
/// fractions of the screen.
/// </summary>
public sealed class SceneAudio { public string SourcePath { get; set; } = ""; public bool AutoPlay { get; set; } = true; public bool Loop { get; set; } = true; public double Volume { get; set; } = 1; public double IconLeft { get; set; } = 0.95; public double IconTop { get; set; } = 0.05; }

/// <summary>
/// The scene's mini-map: an image placed at Left/Top (fractions of the screen), scaled and turned,
/// with spots that link to other scenes.
/// </summary>
public sealed class SceneSandTable { public string ImagePath { get; set; } = ""; public double Left { get; set; } = 0.02; public double Top { get; set; } = 0.02; public double Scale { get; set; } = 0.35; public double Angle { get; set; } public List<SandTableSpot> Spots { get; set; } = new(); }

public sealed class SandTableSpot { public string TargetSceneId { get; set; } = ""; public double Left { get; set; } = 0.5; public double Top { get; set; } = 0.5; }

public sealed class MediaLibrary { }

/// <summary>
/// Weather particles over the scene; Legacy means none.
/// </summary>
public sealed class SceneEffects { public ParticlePreset Particles { get; set; } }

/// <summary>
/// An image that covers the sky or the ground of the panorama; an empty path shows none.
/// </summary>
public sealed class SceneMask { public MaskKind Kind { get; set; } public string ImagePath { get; set; } = ""; }
