/*
 * Defines the serializable data of a tour project, written and read through System.Text.Json.
 * TourProject holds scene groups, scenes, the media library, named text styles and guide steps,
 * and each TourScene owns its scene elements and page elements. Properties marked JsonIgnore are
 * not serialized: most are computed from stored fields on every read, and TourProject.FilePath
 * stays in memory only. Ids start as a fresh Guid in "N" format, which is 32 hex digits with no
 * hyphens, and a deserialized Id replaces it.
 */
using System.Text.Json.Serialization;

namespace GarreZa.Models;

/// <summary>
/// Used by PageElement.ScreenCorners, whose default values lie between 0.35 and 0.65 on both axes.
/// </summary>
public sealed class ScreenPoint { public double X { get; set; } public double Y { get; set; } }
/// <summary>
/// Holds the Ath and Atv pair stored in PageElement.Corners and OriginalCorners.
/// </summary>
public sealed class PagePoint { public double Ath { get; set; } public double Atv { get; set; } }

/// <summary>
/// A new element has its lists and text fields set; Presentation, RichText, SubtitleStyle and
/// Movement start null until an edit or deserialization assigns them.
/// </summary>
public sealed class PageElement
{
    /// <summary>
    /// A Screen anchor always gives true and a Scene anchor always gives false. With any other
    /// anchor mode, or with no Presentation, only DigitalHuman elements are fixed. For example, a
    /// DigitalHuman with Presentation null gives true, because null differs from Scene.
    /// </summary>
    [JsonIgnore]
    public bool IsScreenFixed => Presentation?.AnchorMode == TextAnchorMode.Screen
        || (Presentation?.AnchorMode != TextAnchorMode.Scene && Kind == PageElementKind.DigitalHuman);
    public PresentationSettings? Presentation { get; set; }
    public RichTextDocument? RichText { get; set; }
    public List<LanguageText> Languages { get; set; } = new();
    public List<InteractionRule> Interactions { get; set; } = new();
    public List<SubtitleCue> Subtitles { get; set; } = new();
    public SubtitleStyle? SubtitleStyle { get; set; }
    public bool CrossScenePlayback { get; set; }
    public MovementBounds? Movement { get; set; }
    public string DisplayTitle { get; set; } = "";
    public string DisplayDescription { get; set; } = "";
    public List<HotspotAsset> GalleryItems { get; set; } = new();
    /// <summary>
    /// Each new element gets its own Guid; deserialization keeps it only when the JSON has no Id.
    /// </summary>
    public string Id { get; set; } = Guid.NewGuid().ToString("N");
    public string Name { get; set; } = "";
    public PageElementKind Kind { get; set; }
    /// <summary>
    /// A Movable element counts as a model only when Source ends in ".glb", compared without case.
    /// An empty Source has an empty extension, so it gives false.
    /// </summary>
    [JsonIgnore]
    public bool IsModel => Kind == PageElementKind.Model3D || (Kind == PageElementKind.Movable && Path.GetExtension(Source).Equals(".glb", StringComparison.OrdinalIgnoreCase));
    /// <summary>
    /// For DigitalHuman, IsVideo and IsGif exclude each other: "clip.GIF" makes it a GIF, and any
    /// other Source makes it a video.
    /// </summary>
    [JsonIgnore]
    public bool IsVideo => Kind == PageElementKind.Video || (Kind == PageElementKind.DigitalHuman && !IsGif);
    [JsonIgnore]
    public bool IsGif => Kind == PageElementKind.DigitalHuman && Path.GetExtension(Source).Equals(".gif", StringComparison.OrdinalIgnoreCase);
    /// <summary>
    /// Each element gets its own four points in order around a centered rectangle: (0.35,0.35),
    /// (0.65,0.35), (0.65,0.65), (0.35,0.65).
    /// </summary>
    public List<ScreenPoint> ScreenCorners { get; set; } = [new() { X = 0.35, Y = 0.35 }, new() { X = 0.65, Y = 0.35 }, new() { X = 0.65, Y = 0.65 }, new() { X = 0.35, Y = 0.65 }];
    public string Source { get; set; } = "";
    public WebSourceKind WebSourceKind { get; set; }
    public WebOpenMode WebOpenMode { get; set; }
    public string WebRootPath { get; set; } = "";
    public bool WebPopupWindow { get; set; }
    /// <summary>
    /// The desktop and mobile sizes default to 80×80 and 90×80, and the two Pixels flags are stored
    /// beside them.
    /// </summary>
    public double WebDesktopWidth { get; set; } = 80;
    public double WebDesktopHeight { get; set; } = 80;
    public double WebMobileWidth { get; set; } = 90;
    public double WebMobileHeight { get; set; } = 80;
    public bool WebDesktopPixels { get; set; }
    public bool WebMobilePixels { get; set; }

    public bool WebPauseMusic { get; set; }
    public string HotspotOwnerId { get; set; } = "";
    public double AnchorAth { get; set; }
    public double AnchorAtv { get; set; }
    /// <summary>
    /// Frames start empty, with FrameStart at 0 and FrameRate at 12.
    /// </summary>
    public List<string> Frames { get; set; } = new();
    public int FrameStart { get; set; }
    public double FrameRate { get; set; } = 12;
    public bool FrameAutoPlay { get; set; }
    public double ModelYaw { get; set; }
    public double ModelPitch { get; set; }
    public double ModelLight { get; set; } = 1;
    public string ModelBackground { get; set; } = "";
    public bool ModelTransparent { get; set; }
    public bool ModelAutoRotate { get; set; }
    public string ImageText { get; set; } = "";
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
    public string InputLabel { get; set; } = "";
    public string InputLabelFontFamily { get; set; } = "Segoe UI";
    public double InputLabelFontSize { get; set; } = 16;
    public string InputLabelColor { get; set; } = "#FFFFFFFF";
    public string InputLabelAlign { get; set; } = "left";
    public string InputPlaceholder { get; set; } = "";
    public bool InputMultiline { get; set; }
    public string Text { get; set; } = "";
    public string FontFamily { get; set; } = "Segoe UI";
    public double FontSize { get; set; } = 24;
    public string TextColor { get; set; } = "#FFFFFFFF";
    public string BackgroundColor { get; set; } = "#FF000000";
    public double BackgroundOpacity { get; set; } = 0.35;
    public bool ChromaEnabled { get; set; }
    public bool AutoPlay { get; set; }
    public bool ClickToExpand { get; set; }
    /// <summary>
    /// While never assigned, Loop is computed from Kind: false for Video and true for every other
    /// kind. After any assignment, including the one made during deserialization, the stored value
    /// wins even if Kind changes later. Serialization always writes the computed value, so a reload
    /// fixes it.
    /// </summary>
    public bool Loop { get => _loop ?? Kind != PageElementKind.Video; set => _loop = value; }
    /// <summary>
    /// Null means Loop was never assigned and still follows Kind.
    /// </summary>
    bool? _loop;
    public string AudioSource { get; set; } = "";
    public bool AudioLoop { get; set; }
    public bool PlaySound { get; set; }
    public double ScreenAspectRatio { get; set; }
    public bool FitMediaOnLoad { get; set; }
    public bool LockAspect { get; set; }
    public string ChromaColor { get; set; } = "#FF00FF00";
    public double ChromaTolerance { get; set; } = 0.08;
    public double ChromaSoftness { get; set; } = 0.03;
    /// <summary>
    /// Unlike ScreenCorners, Corners and OriginalCorners start empty.
    /// </summary>
    public List<PagePoint> Corners { get; set; } = new();
    public List<PagePoint> OriginalCorners { get; set; } = new();
    /// <summary>
    /// Returns Name, which is empty for a new element.
    /// </summary>
    public override string ToString() => Name;
}
/// <summary>
/// A new instance is visible, unlocked, at ZIndex 0, with a 0.4 second duration, no delay and no
/// Card.
/// </summary>
public sealed class PresentationSettings { public bool Visible { get; set; } = true; public bool Locked { get; set; } public int ZIndex { get; set; } public TextAnchorMode AnchorMode { get; set; } public double DelaySeconds { get; set; } public double DurationSeconds { get; set; } = 0.4; public CardStyle? Card { get; set; } public EntranceEffect Entrance { get; set; } public HoverEffect Hover { get; set; } }
/// <summary>
/// Padding defaults to 12, and every other size starts at 0.
/// </summary>
public sealed class CardStyle { public double Radius { get; set; } public double Padding { get; set; } = 12; public double BorderWidth { get; set; } public string BorderColor { get; set; } = "#FFFFFFFF"; public double Shadow { get; set; } public double Outline { get; set; } public double Glow { get; set; } public double MaxHeight { get; set; } public double BackdropBlur { get; set; } }
public sealed class RichTextDocument { public List<RichTextParagraph> Paragraphs { get; set; } = new(); }
public sealed class RichTextParagraph { public string Align { get; set; } = "left"; public double LineHeight { get; set; } public List<TextRun> Runs { get; set; } = new(); }
/// <summary>
/// The nullable FontFamily, FontSize and Color mean a run sets no value of its own for them.
/// </summary>
public sealed class TextRun { public string Text { get; set; } = ""; public string? FontFamily { get; set; } public double? FontSize { get; set; } public string? Color { get; set; } public bool Bold { get; set; } public bool Italic { get; set; } public bool Underline { get; set; } }
public sealed class LanguageText { public string Language { get; set; } = "当前语言"; public RichTextDocument Document { get; set; } = new(); }
public sealed class NamedTextStyle { public string Name { get; set; } = "标题"; public PresentationSettings Presentation { get; set; } = new(); public string FontFamily { get; set; } = "Segoe UI"; public double FontSize { get; set; } = 24; public string TextColor { get; set; } = "#FFFFFFFF"; public string BackgroundColor { get; set; } = "#FF000000"; public double BackgroundOpacity { get; set; } = 0.35; }
/// <summary>
/// One trigger can run several actions, and each action names its target by Id string.
/// </summary>
public sealed class InteractionRule { public InteractionTrigger Trigger { get; set; } public List<InteractionAction> Actions { get; set; } = new(); }
public sealed class InteractionAction { public InteractionActionType Type { get; set; } public string TargetId { get; set; } = ""; }
public sealed class SubtitleStyle { public string TimingMode { get; set; } = "element"; public string Position { get; set; } = "bottom"; public string FontFamily { get; set; } = "Segoe UI"; public double FontSize { get; set; } = 28; public string TextColor { get; set; } = "#FFFFFFFF"; public string BackgroundColor { get; set; } = "#FF000000"; public double BackgroundOpacity { get; set; } = 0.65; public double Opacity { get; set; } = 1; }
/// <summary>
/// Cue times are in seconds and carry no ordering or overlap checks here.
/// </summary>
public sealed class SubtitleCue { public double StartSeconds { get; set; } public double EndSeconds { get; set; } public string Text { get; set; } = ""; }
/// <summary>
/// A new instance is disabled, with Span 360 and atv limits of -90 and 90.
/// </summary>
public sealed class MovementBounds { public bool Enabled { get; set; } public double CenterAth { get; set; } public double Span { get; set; } = 360; public double MinAtv { get; set; } = -90; public double MaxAtv { get; set; } = 90; }
public sealed class PictureAdjustment { public double Exposure { get; set; } public double Highlights { get; set; } public double Shadows { get; set; } public double Sharpen { get; set; } }
/// <summary>
/// Refers to a scene and two elements by Id strings that start empty, and defaults to 5 seconds.
/// </summary>
public sealed class GuideStep { public string SceneId { get; set; } = ""; public TourView View { get; set; } = new(); public double DurationSeconds { get; set; } = 5; public string TextElementId { get; set; } = ""; public string MediaElementId { get; set; } = ""; }

public sealed class PolygonPoint { public double HorizontalAngle { get; set; } public double VerticalAngle { get; set; } }

public sealed class TourProject
{
    public string Name { get; set; } = "";
    public bool StartSceneLittlePlanet { get; set; }
    public List<SceneGroup> Groups { get; set; } = new();
    public List<TourScene> Scenes { get; set; } = new();
    public MediaLibrary Library { get; set; } = new();
    /// <summary>
    /// Has no initializer, so it is null on a new project unless the JSON sets it.
    /// </summary>
    public string PresentationTheme { get; set; }
    /// <summary>
    /// New projects default to "zh-CN".
    /// </summary>
    public string DefaultLanguage { get; set; } = "zh-CN";
    public List<NamedTextStyle> TextStyles { get; set; } = new();
    public List<GuideStep> GuideSteps { get; set; } = new();
    public List<string> UserHotspotIcons { get; set; } = new();
    /// <summary>
    /// Ignored by serialization, so it stays null after loading until the caller assigns it.
    /// </summary>
    [JsonIgnore]
    public string FilePath { get; set; }
}

public sealed class SceneGroup
{
    public string Id { get; set; } = Guid.NewGuid().ToString("N");
    public string Name { get; set; } = "";

    public override string ToString() => Name;
}

public sealed class TourScene
{
    /// <summary>
    /// Scene Ids follow the same Guid rule as element Ids.
    /// </summary>
    public string Id { get; set; } = Guid.NewGuid().ToString("N");
    /// <summary>
    /// Links the scene to a SceneGroup.Id, and empty means no group.
    /// </summary>
    public string GroupId { get; set; } = "";
    public bool IsStartScene { get; set; }
    public bool AutoRoam { get; set; }
    public string Name { get; set; } = "";
    public string PanoramaPath { get; set; } = "";
    public string PanoramaTileFolder { get; set; } = "";
    public Scene3DSettings World3D { get; set; } = new();

    /// <summary>
    /// A scene becomes 3D as soon as World3D.SourcePath holds any non-whitespace text. World3D must
    /// be non-null for this to evaluate.
    /// </summary>
    [JsonIgnore]
    public bool Is3D => !string.IsNullOrWhiteSpace(World3D.SourcePath);

    /// <summary>
    /// Falls back when the cover is blank. For example, CoverImagePath "" with PanoramaPath "a.jpg"
    /// gives "a.jpg", while CoverImagePath " " also gives "a.jpg".
    /// </summary>
    [JsonIgnore]
    public string ThumbnailPath => string.IsNullOrWhiteSpace(CoverImagePath) ? PanoramaPath : CoverImagePath;

    public string CoverImagePath { get; set; } = "";
    public TourView InitialView { get; set; } = new();
    public ViewLimit ViewLimit { get; set; } = new();
    public string CompareSceneId { get; set; } = "";
    public PictureAdjustment Picture { get; set; } = new();
    /// <summary>
    /// Elements and PageElements are separate lists, each owned by this scene.
    /// </summary>
    public List<SceneElement> Elements { get; set; } = new();
    public List<string> HotspotGroups { get; set; } = new();
    public List<PageElement> PageElements { get; set; } = new();
    public double TransitionSeconds { get; set; }
    public double TransitionDirection { get; set; }
    public SceneAudio BackgroundMusic { get; set; } = new();
    public SceneAudio VoiceOver { get; set; } = new();
    public SceneEffects Effects { get; set; } = new();
    /// <summary>
    /// Each scene gets its own sky and ground masks with Kind preset, so they differ only by Kind
    /// at creation.
    /// </summary>
    public SceneMask SkyMask { get; set; } = new() { Kind = MaskKind.Sky };
    public SceneMask GroundMask { get; set; } = new() { Kind = MaskKind.Ground };
    public SceneSandTable SandTable { get; set; } = new();

    public override string ToString() => Name;
}

public sealed class Scene3DSettings
{
    public string SourcePath { get; set; } = "";
    /// <summary>
    /// A new 3D setup uses scale 100, starts at (0, -160, 0), moves at 0.5, collides with walls but
    /// not ground, and shows the joystick.
    /// </summary>
    public double Scale { get; set; } = 100;
    public double StartX { get; set; } = 0;
    public double StartY { get; set; } = -160;
    public double StartZ { get; set; } = 0;
    public double MoveSpeed { get; set; } = 0.5;
    public bool Collision { get; set; } = true;
    public bool GroundCollision { get; set; }
    public bool ShowJoystick { get; set; } = true;
}

public sealed class TourView
{
    public double HlookAt { get; set; }
    public double VlookAt { get; set; }
    /// <summary>
    /// The default field of view of 90 lies inside the default 30 to 140 range.
    /// </summary>
    public double Fov { get; set; } = 90;
    public double FovMin { get; set; } = 30;
    public double FovMax { get; set; } = 140;
}

public sealed class ViewLimit
{
    /// <summary>
    /// The default vertical limits of -90 to 90 match the atv range in MovementBounds.
    /// </summary>
    public double VAovMin { get; set; } = -90;
    public double VAovMax { get; set; } = 90;
}
