/*
 * Declares named value sets for the models: kinds of media, masks, scene and page elements, text
 * anchoring, web opening and sources, particle presets, transitions, effects and interactions.
 * None sets explicit numbers, so each member's value is its position counted from zero.
 */
namespace GarreZa.Models;

public enum MediaKind
{
    Panorama,
    Image,
    Audio,
    Video
}

public enum MaskKind
{
    Sky,
    Ground
}

public enum SceneElementType
{
    Switch,
    Album,
    Text,
    Mix,
    Link,
    Audio,
    Video,
    Viewer,
    Image,
    Hotspot,
    Model3D,
    DisplayOnly
}

public enum TextAnchorMode
{
    Legacy,
    Screen,
    Scene
}

public enum WebOpenMode
{
    LegacyInline,
    NewWindow,
    CurrentWindow,
    Dialog
}

public enum WebSourceKind
{
    Remote,
    Local
}

public enum PageElementKind
{
    Image,
    Video,
    Text,
    Web,
    Frames,
    Model3D,
    DigitalHuman,
    Movable,
    InteractiveInput
}

public enum ParticlePreset
{
    Legacy,
    DefaultSnow,
    Snowballs,
    Snowflakes,
    SilverStars,
    GoldenStars,
    Hearts,
    Smileys,
    Money,
    Rain,
    HeavyRain,
    Bubbles
}

/// <summary>
/// The numbered comments match the implicit values only while member order stays fixed; inserting a
/// member shifts every later number.
/// </summary>
public enum HotspotSwitchType
{
    Blend,      // 0: 融合
    Zoom,       // 1: 缩放
    Black,      // 2: 黑白
    White,      // 3: 白闭
    RightToLeft,// 4: 右左
    Diagonal,   // 5: 对角
    Circle,     // 6: 圆形
    Horizontal, // 7: 横向
    Ellipse     // 8: 椭圆
}

public enum HoverEffect
{
    None,               // 0: 无
    Highlight,          // 1: 高亮
    Scale               // 2: 缩放
}

public enum EntranceEffect
{
    None,  // 0: 无
    Fade,  // 1: 渐显
    Slide, // 2: 滑动
    Scale  // 3: 缩放
}

/// <summary>
/// Off is 0, so an unset EffectStrength field reads as Off.
/// </summary>
public enum EffectStrength
{
    Off,     // 0: 关
    Small,   // 1: 小
    Medium,  // 2: 中
    Large    // 3: 大
}

/// <summary>
/// Members on one line still count by position: Show is 0 and Scene is 4.
/// </summary>
public enum InteractionActionType
{
    Show, Hide, Play, Pause, Scene
}

/// <summary>
/// Click is 0 and so is the default trigger.
/// </summary>
public enum InteractionTrigger
{
    Click, Ended, Closed
}
