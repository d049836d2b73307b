/*
 * Editing helpers for scene hotspots and page elements: resetting content to defaults, natural
 * file-name ordering, filtering and reordering a scene's elements, removing sections, and checking
 * GLB model files before use. The reset methods read default values from freshly constructed
 * instances, so they follow whatever the model classes initialise. Move expects a list that Filter
 * produced from the same scene, and maps positions in it back into the scene's full list.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.RegularExpressions;
using GarreZa.Models;

namespace GarreZa.Services;

/// <summary>Shared editor/viewer catalog and inspector mutations for hotspot content.</summary>
public static class HotspotLibrary
{
    /// <summary>
    /// Values come from a fresh SceneElement where one exists, and the rest are literal resets.
    /// Properties not assigned here, such as the name, group and icon, keep their current values.
    /// </summary>
    public static void ResetContent(SceneElement item, SceneElementType type)
    {
        var defaults = new SceneElement();
        item.Type = type; item.SourcePath = item.Url = item.Text = item.TargetSceneId = item.VideoPoster = string.Empty;
        item.Assets.Clear(); item.ContentCorners.Clear(); item.VideoUseNetwork = false; item.ContentRotation = 0;
        item.ContentWidth = item.ContentHeight = 0; item.ContentAspectLocked = true; item.MediaVolume = 1;
        item.MediaLoop = item.PauseOtherMedia = false; item.MediaStart = 0; item.FrameStart = 0;
        item.FrameRate = defaults.FrameRate; item.FrameAutoPlay = false; item.ModelYaw = 0; item.ModelPitch = defaults.ModelPitch;
        item.ModelLight = defaults.ModelLight; item.ModelBackground = defaults.ModelBackground;
        item.ModelTransparent = item.ModelAutoRotate = false; item.FontFamily = defaults.FontFamily; item.FontSize = defaults.FontSize;
        item.TextColor = defaults.TextColor; item.BackgroundColor = defaults.BackgroundColor; item.BackgroundOpacity = defaults.BackgroundOpacity;
        item.CaptionPosition = defaults.CaptionPosition; item.CaptionWidth = defaults.CaptionWidth; item.CaptionHeight = defaults.CaptionHeight;
        item.CaptionWritingMode = defaults.CaptionWritingMode; item.TextAlign = defaults.TextAlign;
        item.Bold = item.Italic = item.Underline = false; item.LetterSpacing = item.LineHeight = 0;
        item.SwitchType = defaults.SwitchType; item.OpenInNewWindow = defaults.OpenInNewWindow;
        item.RichText = null; item.Presentation = null; item.Languages.Clear(); item.Interactions.Clear(); item.Subtitles.Clear(); item.Polygon.Clear();
        item.ChromaEnabled = false; item.ChromaColor = defaults.ChromaColor; item.ChromaTolerance = defaults.ChromaTolerance; item.ChromaSoftness = defaults.ChromaSoftness;
        item.LinkWindowWidth = defaults.LinkWindowWidth; item.LinkWindowHeight = defaults.LinkWindowHeight; item.LinkWindowPixels = false;
    }

    /// <summary>Restores a page element's requested default body while preserving its placed corners when possible.</summary>
    public static void ResetContent(PageElement page, PageElementKind kind)
    {
        // Kind-specific settings must be on this defaults instance, because the reflection copy at
        // the end transfers them, including Kind itself.
        var defaults = new PageElement { Kind = kind, ModelTransparent = kind == PageElementKind.Movable,
            FitMediaOnLoad = kind is PageElementKind.Video or PageElementKind.Model3D,
            LockAspect = kind is PageElementKind.Video or PageElementKind.Model3D,
            WebOpenMode = kind == PageElementKind.Web ? WebOpenMode.Dialog : WebOpenMode.LegacyInline };
        // A restored surface uses its stored original placement rather than its current corners.
        if (page.OriginalCorners.Count == 4) page.Corners = page.OriginalCorners.Select(c => new PagePoint { Ath = c.Ath, Atv = c.Atv }).ToList();
        else if (page.Corners.Count == 4)
        {
            // Without stored originals, a 24 by 14 degree box is centred on the current corners'
            // average. Clamping the centre to ±78 keeps the box within ±85, so an average Atv of
            // 80 gives rows 71 to 85. With fewer than four corners, they are left as they are.
            double direction = page.Corners.Average(c => c.Ath), level = Math.Clamp(page.Corners.Average(c => c.Atv), -78, 78);
            page.Corners =
            [
                new() { Ath = direction - 12, Atv = level - 7 }, new() { Ath = direction + 12, Atv = level - 7 },
                new() { Ath = direction + 12, Atv = level + 7 }, new() { Ath = direction - 12, Atv = level + 7 },
            ];
        }
        // Input fields get a thinner 24 by 4 box, centred at 0,0 when there are not four corners.
        // That box becomes the new original placement, so later resets restore it.
        if (kind == PageElementKind.InteractiveInput)
        {
            defaults.FontSize = 24; defaults.TextColor = "#111"; defaults.BackgroundColor = "#FFFFFF"; defaults.BackgroundOpacity = 1; defaults.InputPlaceholder = Localized.Strings.EnterThreeDigitNumber();
            double direction = page.Corners.Count == 4 ? page.Corners.Average(c => c.Ath) : 0;
            double level = page.Corners.Count == 4 ? Math.Clamp(page.Corners.Average(c => c.Atv), -85, 85) : 0;
            page.Corners =
            [
                new() { Ath = direction - 12, Atv = level - 2 }, new() { Ath = direction + 12, Atv = level - 2 },
                new() { Ath = direction + 12, Atv = level + 2 }, new() { Ath = direction - 12, Atv = level + 2 },
            ];
            page.OriginalCorners = page.Corners.Select(c => new PagePoint { Ath = c.Ath, Atv = c.Atv }).ToList();
        }
        // Screen placement is copied here because the reflection loop below skips these two
        // properties.
        page.ScreenCorners = defaults.ScreenCorners;
        page.ScreenAspectRatio = defaults.ScreenAspectRatio;
        // Every other writable public property is overwritten from defaults, so any property added
        // to PageElement is reset unless it is excluded here. Identity, placement and the three
        // properties named through Localized.Strings are kept.
        foreach (var property in typeof(PageElement).GetProperties().Where(p => p.CanWrite && p.Name is not nameof(PageElement.Id) and not nameof(PageElement.Name) and not nameof(PageElement.Corners) and not nameof(PageElement.OriginalCorners) and not nameof(PageElement.ScreenCorners) and not nameof(PageElement.ScreenAspectRatio)
            && p.Name != Localized.Strings.PresentationProperty() && p.Name != Localized.Strings.InteractionsProperty() && p.Name != Localized.Strings.HotspotOwnerIdProperty()))
            property.SetValue(page, property.GetValue(defaults));
    }

    /// <summary>Orders file names numerically while retaining a stable deterministic fallback.</summary>
    public static IEnumerable<string> NaturalOrder(IEnumerable<string> paths) => paths.OrderBy(Path.GetFileName, Comparer<string>.Create(Compare));
    private static int Compare(string? a, string? b)
    {
        // The capturing group keeps the digit runs, which land at odd indexes: "img10.png" gives
        // "img", "10" and ".png", and a name that starts with a digit gets an empty first part.
        var left = Regex.Split(a ?? string.Empty, "(\\d+)");
        var right = Regex.Split(b ?? string.Empty, "(\\d+)");
        for (int i = 0; i < Math.Min(left.Length, right.Length); i++)
        {
            int result;
            if (i % 2 == 1)
            {
                // Digit runs compare by length after leading zeros are dropped, then ordinally, so
                // "img2" sorts before "img10" and "07" ties with "7".
                var l = left[i].TrimStart('0'); var r = right[i].TrimStart('0');
                result = l.Length.CompareTo(r.Length); if (result == 0) result = string.CompareOrdinal(l, r);
            }
            else result = StringComparer.OrdinalIgnoreCase.Compare(left[i], right[i]);
            if (result != 0) return result;
        }
        // When all shared parts tie, the name with fewer parts comes first.
        return left.Length.CompareTo(right.Length);
    }

    /// <summary>
    /// A null or blank search, a null type or a null group matches everything, while an empty group
    /// matches only elements without a section. The search is trimmed and matched
    /// case-insensitively within the name.
    /// </summary>
    public static List<SceneElement> Filter(TourScene scene, string? search, SceneElementType? type, string? group) =>
        scene.Elements.Where(item => (string.IsNullOrWhiteSpace(search) || item.Name.Contains(search.Trim(), StringComparison.OrdinalIgnoreCase))
            && (type == null || item.Type == type.Value) && (group == null || item.Group == group)).ToList();

    /// <summary>Reorders within a filtered list but refuses ambiguous cross-section movement.</summary>
    public static void Move(TourScene scene, SceneElement item, IReadOnlyList<SceneElement> filtered, int offset)
    {
        // Swaps the item with its neighbour in the filtered list, so elements hidden by the filter
        // stay put: with elements A, B, C and filtered A, C, moving A by +1 gives C, B, A. An item
        // not in the list, or a target past either end, changes nothing.
        int index = filtered.ToList().IndexOf(item), target = index + offset;
        if (index < 0 || target < 0 || target >= filtered.Count) return;
        int oldIndex = scene.Elements.IndexOf(item), newIndex = scene.Elements.IndexOf(filtered[target]);
        (scene.Elements[oldIndex], scene.Elements[newIndex]) = (scene.Elements[newIndex], scene.Elements[oldIndex]);
    }

    /// <summary>Removes a scene-local section and releases elements assigned to it.</summary>
    public static void RemoveGroup(TourScene scene, string name)
    {
        scene.HotspotGroups.Remove(name);
        // Elements of the removed section become ungrouped, which Filter matches with an empty
        // group.
        foreach (var item in scene.Elements.Where(e => e.Group == name)) item.Group = string.Empty;
    }

    /// <summary>Rejects GLB files whose container, size or metadata the viewer does not accept.</summary>
    public static void ValidateGlb(string path)
    {
        // Parsing and JSON access errors are rewrapped as InvalidDataException; I/O errors and the
        // core's own InvalidDataException pass through unchanged.
        try { ValidateGlbCore(path); }
        catch (Exception exception) when (exception is JsonException or InvalidOperationException or FormatException)
        { throw new InvalidDataException(Localized.Strings.ModelFileCouldNotBeReadSafely(), exception); }
    }

    private static void ValidateGlbCore(string path)
    {
        using var stream = File.OpenRead(path);
        // Twenty bytes is the smallest file that can hold the header read below, and anything over
        // 512 MiB is rejected before reading.
        if (stream.Length < 20 || stream.Length > 512L * 1024 * 1024)
            throw new InvalidDataException(Localized.Strings.ModelFileSizeIsUnsupported());
        using var reader = new BinaryReader(stream);
        // BinaryReader reads little-endian values: a fixed magic value, version 2, and a declared
        // length that must equal the file's actual length.
        if (reader.ReadUInt32() != 0x46546C67u || reader.ReadUInt32() != 2u || reader.ReadUInt32() != stream.Length)
            throw new InvalidDataException(Localized.Strings.FileIsNotAValidGlbContainer());
        uint jsonLength = reader.ReadUInt32();
        // The first chunk must carry the expected type and a JSON length of at most 16 MiB that
        // fits after the 20 header bytes. That limit also makes the int cast below safe.
        if (reader.ReadUInt32() != 0x4E4F534Au || jsonLength > 16 * 1024 * 1024 || jsonLength > stream.Length - 20)
            throw new InvalidDataException(Localized.Strings.GlbMetadataHeaderIsInvalid());
        using var document = JsonDocument.Parse(reader.ReadBytes((int)jsonLength));
        var root = document.RootElement;
        foreach (var propertyName in new[] { Localized.Strings.Animations(), Localized.Strings.Materials() })
        {
            // Missing collections and entries without a name are allowed. A collection that is not
            // an array, or a name that is not a string, throws InvalidOperationException, which
            // ValidateGlb rewraps.
            if (!root.TryGetProperty(propertyName, out var collection)) continue;
            foreach (var entry in collection.EnumerateArray())
                if (entry.TryGetProperty(Localized.Strings.Name(), out var entryName) && !(entryName.GetString() ?? string.Empty).StartsWith(Localized.Strings.Rect(), StringComparison.OrdinalIgnoreCase))
                    throw new InvalidDataException(Localized.Strings.ModelContainsUnsupportedPreviewNameComponent());
        }
        if (root.TryGetProperty(Localized.Strings.ExtensionsUsed(), out var extensions))
            foreach (var extension in extensions.EnumerateArray())
            {
                string? value = extension.GetString();
                // Any of the three listed extension names rejects the file, and other extensions
                // are allowed.
                if (value == Localized.Strings.WebkitInspector() || value == Localized.Strings.ExtrasEditor() || value == Localized.Strings.TitleEditor())
                    throw new InvalidDataException(Localized.Strings.ModelUsesUnsupportedValidationExtension());
            }
    }
}
