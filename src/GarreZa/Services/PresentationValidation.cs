/*
 * Checks editor and player data before it is stored, and applies whitelisted JSON settings and
 * gallery content onto an existing tour project. Validate walks objects by reflection. It enforces
 * nullability, numeric ranges chosen by property name, declared enum values, string size and color
 * format, and collection size, then adds per-type cross-field rules. ValidateProject drives
 * Validate across a project's text styles, guide steps, scenes, page elements and elements, adding
 * caption, transition and polygon checks. ApplyProjectSettings assigns allowed JSON properties
 * through ApplyValue and finishes with ValidateProject. ApplyDisplay and RemoveMissingReferences
 * edit a page's gallery text or prune dangling ids.
 */
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.RegularExpressions;
using GarreZa.Models;

namespace GarreZa.Services;

/// <summary>Input validation for untrusted editor and player data.</summary>
public static class PresentationValidation
{
    /// <summary>
    /// Anchored at both ends: "#", then an optional pair of hex digits, then exactly six, so
    /// "#1a2B3c" and "#FF1a2B3c" match and "#1a2B3c0" does not.
    /// </summary>
    private const string HexColor = "^#([0-9a-fA-F]{2})?[0-9a-fA-F]{6}$";
    /// <summary>
    /// Membership is tested against the exact runtime type, so values of any other type, including
    /// subclasses of these, pass through Validate without any check.
    /// </summary>
    private static readonly HashSet<Type> AllowedTypes = new()
    {
        typeof(PresentationSettings), typeof(CardStyle), typeof(RichTextDocument), typeof(RichTextParagraph),
        typeof(TextRun), typeof(LanguageText), typeof(NamedTextStyle), typeof(InteractionRule), typeof(InteractionAction),
        typeof(SubtitleCue), typeof(SubtitleStyle), typeof(MovementBounds), typeof(PictureAdjustment), typeof(GuideStep),
        typeof(PolygonPoint), typeof(TourView)
    };

    /// <summary>Validates a client-supplied object recursively.</summary>
    public static void Validate(object? value)
    {
        // Returning here also ends the recursion for doubles, strings, enums and any model not
        // listed above.
        if (value is null || !AllowedTypes.Contains(value.GetType())) return;
        foreach (var property in value.GetType().GetProperties())
        {
            // Each public property is read and checked, and non-null objects or collections are
            // recursed into.
            var propertyValue = property.GetValue(value);
            if (propertyValue is null)
            {
                // Null is accepted only when the declared type is Nullable<T> or a reference type
                // annotated as nullable; for example, a null in a property declared as plain
                // string throws.
                var nullableType = Nullable.GetUnderlyingType(property.PropertyType);
                var nullability = new NullabilityInfoContext().Create(property);
                if (nullableType is null && nullability.ReadState != NullabilityState.Nullable)
                    throw new ArgumentException("Required property is null: " + property.Name);
                continue;
            }
            if (propertyValue is double number)
            {
                // Ranges depend only on the property name, whatever type declares it; for example,
                // Rate 5 fails (below 6), while an unlisted name accepts any finite value.
                var range = property.Name switch
                {
                    "Rate" => (6d, 240d), "FovMin" or "FovMax" => (1d, 179d), "BackgroundOpacity" => (0d, 1d),
                    "StartSeconds" or "EndSeconds" or "DurationSeconds" => (0d, 86400d), "Ath" => (-180d, 180d),
                    "Atv" or "MinAtv" or "MaxAtv" => (-90d, 90d), _ => (double.MinValue, double.MaxValue)
                };
                // NaN and the infinities are rejected even for names without a range.
                if (!double.IsFinite(number) || number < range.Item1 || number > range.Item2)
                    throw new ArgumentException("Numeric value is invalid: " + property.Name);
            }
            // IsDefined rejects numeric values with no named member, for example an enum cast from
            // 99 when only 0–2 are declared.
            if (propertyValue is Enum enumValue && !Enum.IsDefined(enumValue.GetType(), enumValue))
                throw new ArgumentException("Enum value is invalid.");
            // Strings are handled before the IEnumerable branch, so their characters are never
            // iterated as a collection.
            if (propertyValue is string text)
            {
                if (text.Length > 1_000_000) throw new ArgumentException("String property is too large.");
                // Any name ending in "Color" must be "#" plus six hex digits, optionally led by two
                // alpha digits, for example "#1a2B3c" or "#FF1a2B3c"; shorthand "#abc" is rejected.
                // A BackgroundColor may instead be one of the semantic translucent tokens.
                if ((property.Name.EndsWith("Color") || property.Name == "Color") && property.Name != "BackgroundColor")
                    if (!Regex.IsMatch(text, HexColor)) throw new ArgumentException("Color must be #RRGGBB or #AARRGGBB.");
                // BackgroundColor accepts either a HexColor match or one of exactly four listed
                // tokens; any other "$" value throws.
                if (property.Name == "BackgroundColor" && !Regex.IsMatch(text, HexColor) &&
                    text is not ("$color_neutral_translucent_inverted" or "$color_neutral_translucent_normal" or
                        "$color_neutral_translucent_dark" or "$color_neutral_translucent_light"))
                    throw new ArgumentException("Background color must be transparent or an approved semantic translucent token.");
                // Uses the same pattern as DefaultLanguage: two or three letters with an optional
                // hyphen and 2–8 letters or digits, so "en-US" passes and "img/a.png" fails.
                if (property.Name == "BackgroundImage" && !Regex.IsMatch(text, "^[A-Za-z]{2,3}(-[A-Za-z0-9]{2,8})?$"))
                    throw new ArgumentException("Background image must be a local studio URL.");
            }
            else if (propertyValue is System.Collections.IEnumerable enumerable)
            {
                // A null item throws with the same message as an oversized collection, and the
                // 10,001st item throws before it is validated.
                var items = 0;
                foreach (var item in enumerable)
                {
                    if (item is null || ++items > 10_000)
                        throw new ArgumentException("Collection is too large.");
                    // Items are validated through the same type whitelist, so a dictionary's
                    // KeyValuePair entries are not inspected.
                    Validate(item);
                }
            }
            else Validate(propertyValue);
        }
        // Cross-field rules run after the property walk, so each value has already passed its own
        // range; DurationSeconds may be 0 there but is rejected here.
        if (value is GuideStep guideStep && guideStep.DurationSeconds <= 0)
            throw new ArgumentException("GuideStep duration must be greater than zero.");
        if (value is TourView tourView && tourView.FovMax < tourView.FovMin)
            throw new ArgumentException("FovMax must be greater than or equal to FovMin.");
        if (value is MovementBounds bounds && bounds.MinAtv > bounds.MaxAtv)
            throw new ArgumentException("MinAtv must be less than or equal to MaxAtv.");
        // A null TimingMode also fails, because null matches neither listed value.
        if (value is SubtitleStyle subtitleStyle && subtitleStyle.TimingMode is not ("element" or "presentation"))
            throw new ArgumentException("SubtitleStyle.TimingMode is invalid.");
        if (value is SubtitleStyle positionedSubtitle && positionedSubtitle.Position is not ("bottom" or "top"))
            throw new ArgumentException("SubtitleStyle.Position is invalid.");
        // Equal start and end times are rejected, so every cue has a positive length.
        if (value is SubtitleCue cue && cue.EndSeconds <= cue.StartSeconds)
            throw new ArgumentException("SubtitleCue.EndSeconds must be greater than StartSeconds.");
    }

    /// <summary>Validates every object before save/export without mutating fields by display name.</summary>
    public static TourProject ValidateProject(TourProject project)
    {
        // Null is allowed alongside the three named themes.
        if (project.PresentationTheme is not (null or "basic" or "glass" or "report"))
            throw new ArgumentException("PresentationTheme is invalid.");
        // A null language becomes "", which fails the pattern, so a language tag is required;
        // "en-US" passes and "english" fails.
        if (!Regex.IsMatch(project.DefaultLanguage ?? "", "^[A-Za-z]{2,3}(-[A-Za-z0-9]{2,8})?$"))
            throw new ArgumentException("DefaultLanguage must be a BCP 47 language tag.");
        // Validate does not descend into TourProject itself, so each top-level collection is
        // walked here item by item.
        foreach (var style in project.TextStyles) Validate(style);
        foreach (var step in project.GuideSteps) Validate(step);
        foreach (var scene in project.Scenes)
        {
            Validate(scene.Picture);
            // The transition length must be between 0 and 60 seconds inclusive, and the direction
            // must be between −360 and 360.
            if (!double.IsFinite(scene.TransitionSeconds) || scene.TransitionSeconds < 0 || scene.TransitionSeconds > 60 ||
                !double.IsFinite(scene.TransitionDirection) || Math.Abs(scene.TransitionDirection) > 360)
                throw new ArgumentException("SceneTransition is invalid.");
            foreach (var page in scene.PageElements)
            {
                // Page elements and elements go through the same caption check before their
                // sub-objects are validated.
                ValidateCaption(page.CaptionPosition, page.CaptionWidth, page.CaptionHeight, page.CaptionWritingMode);
                Validate(page.SubtitleStyle); Validate(page.Presentation); Validate(page.RichText); Validate(page.Movement);
                foreach (var translation in page.Languages) Validate(translation);
                foreach (var rule in page.Interactions) Validate(rule);
                foreach (var subtitle in page.Subtitles) Validate(subtitle);
            }
            foreach (var element in scene.Elements)
            {
                ValidateCaption(element.CaptionPosition, element.CaptionWidth, element.CaptionHeight, element.CaptionWritingMode);
                Validate(element.Presentation); Validate(element.RichText);
                foreach (var translation in element.Languages) Validate(translation);
                foreach (var rule in element.Interactions) Validate(rule);
                foreach (var subtitle in element.Subtitles) Validate(subtitle);
                foreach (var point in element.Polygon) Validate(point);
                // An empty polygon is accepted, one or two points throw, and three or more pass.
                if (element.Polygon.Count is > 0 and < 3) throw new ArgumentException("Hotspot polygon has too few points.");
            }
        }
        // Returns the same instance it was given, unchanged.
        return project;
    }

    /// <summary>
    /// Width and height are bounded to 0–100 inclusive and must be finite; position and mode must
    /// be one of the listed words.
    /// </summary>
    public static void ValidateCaption(string position, double width, double height, string mode)
    {
        if (position is not ("above" or "below" or "left" or "right") || mode is not ("horizontal" or "vertical") ||
            !double.IsFinite(width) || !double.IsFinite(height) || width < 0 || width > 100 || height < 0 || height > 100)
            throw new ArgumentException("Caption styling is invalid.");
    }

    /// <summary>
    /// Each allowed property is assigned as soon as it is read. An exception part way through
    /// leaves the earlier assignments on the project, and ValidateProject runs only after the last
    /// one.
    /// </summary>
    public static void ApplyProjectSettings(TourProject project, JsonElement settings)
    {
        // The string enum converter lets JSON enum values be written by member name.
        var options = new JsonSerializerOptions { Converters = { new JsonStringEnumConverter() } };
        foreach (var property in settings.EnumerateObject())
        {
            if (property.Name == "Scenes")
            {
                foreach (var sceneSettings in property.Value.EnumerateArray())
                {
                    // A scene entry without "Id" throws KeyNotFoundException from GetProperty
                    // rather than ArgumentException; a duplicated scene id makes SingleOrDefault
                    // throw.
                    var scene = project.Scenes.SingleOrDefault(item => item.Id == sceneSettings.GetProperty("Id").GetString()) ??
                                throw new ArgumentException("Scene was not found.");
                    foreach (var sceneProperty in sceneSettings.EnumerateObject())
                    {
                        if (sceneProperty.Name == "Id") continue;
                        if (sceneProperty.Name == "PageElements")
                        {
                            foreach (var pageSettings in sceneProperty.Value.EnumerateArray())
                            {
                                var id = pageSettings.GetProperty("Id").GetString();
                                // Page elements are searched first, then elements; the cast to
                                // object gives both lookups one type so the ?? chain compiles.
                                object item = scene.PageElements.SingleOrDefault(value => value.Id == id) as object ??
                                              scene.Elements.SingleOrDefault(value => value.Id == id) ?? throw new ArgumentException("Element was not found.");
                                foreach (var pageProperty in pageSettings.EnumerateObject())
                                {
                                    if (pageProperty.Name == "Id") continue;
                                    // Only these seven property names can be changed on a page
                                    // element or element; any other name aborts the whole call.
                                    if (pageProperty.Name is not ("Ath" or "Atv" or "Gene" or "AliveSeconds" or "Rate" or
                                        "BackgroundColor" or "BackgroundOpacity"))
                                        throw new ArgumentException("PageElement property is outside of a panorama visual display.");
                                    ApplyValue(item, pageProperty, options);
                                }
                            }
                        }
                        else if (sceneProperty.Name is not ("Gene" or "PictureAdjustment" or "TransitionSeconds" or
                            "TransitionDirection"))
                            throw new ArgumentException("Scene property is not a visual panorama display setting.");
                        else ApplyValue(scene, sceneProperty, options);
                    }
                }
            }
            else if (property.Name is not ("PresentationTheme" or "TextStyles" or "GuideSteps" or "DefaultLanguage"))
                throw new ArgumentException("Project property is not a panorama display setting.");
            else ApplyValue(project, property, options);
        }
        // Re-checks the whole project, including objects that were replaced by deserialized
        // values.
        ValidateProject(project);
    }

    /// <summary>Resolves optional card fields into the selected native theme's complete card style.</summary>
    public static CardStyle? ResolveCard(string? theme, CardStyle? value) => value ?? theme switch
    {
        "basic" => new CardStyle { Padding = 20, Radius = 10, BorderWidth = 1, BorderColor = "#dbe2f2", Shadow = 16, MaxHeight = 600 },
        "glass" => new CardStyle { Padding = 20, Radius = 14, BorderWidth = 1, BorderColor = "$color_bg_layout_01", Shadow = 24, BackdropBlur = 12, MaxHeight = 600 },
        "report" => new CardStyle { Padding = 20, Radius = 8, BorderWidth = 1, BorderColor = "#dad6ca", Shadow = 16, MaxHeight = 600 },
        _ => null
    };

    /// <summary>Applies sanitized gallery presentation without touching layer geometry or interactions.</summary>
    public static void ApplyDisplay(PageElement page, JsonElement display)
    {
        // A missing key makes GetProperty throw, and a JSON null becomes "".
        var title = display.GetProperty("title").GetString() ?? "";
        var description = display.GetProperty("description").GetString() ?? "";
        // Deserializes with default options, so the enum converter and the settings options above
        // do not apply to gallery items.
        var gallery = JsonSerializer.Deserialize<List<HotspotAsset>>(display.GetProperty("gallery").GetRawText()) ?? [];
        // A null entry, or one with a null SourcePath or Caption, fails the same check as
        // oversized text.
        if (title.Length > 10_000 || description.Length > 10_000 || gallery.Count > 1000 ||
            gallery.Any(item => item is null || item.SourcePath is null || item.Caption is null ||
                                item.SourcePath.Length > 32_768 || item.Caption.Length > 10_000))
            throw new ArgumentException("Display content is invalid.");
        // Only source paths not already in the page's gallery are passed to MediaInput.File; this
        // runs before any field is set, so an exception leaves the page unchanged.
        foreach (var item in gallery.Where(item => !page.GalleryItems.Any(existing => existing.SourcePath == item.SourcePath)))
            MediaInput.File(item.SourcePath, Localized.Strings.ImageKind());
        page.DisplayTitle = title;
        page.DisplayDescription = description;
        // The gallery is replaced as a whole, so omitted items are dropped.
        page.GalleryItems = gallery;
    }

    /// <summary>Deletes references to omitted scenes or page/element IDs without changing visible text.</summary>
    public static int RemoveMissingReferences(TourProject project)
    {
        var sceneIds = project.Scenes.Select(scene => scene.Id).ToHashSet();
        // The count starts with removed guide steps whose scene no longer exists.
        var removed = project.GuideSteps.RemoveAll(step => !sceneIds.Contains(step.SceneId));
        foreach (var scene in project.Scenes)
        {
            // Ids are collected per scene, so a non-scene action that targets an element in a
            // different scene is removed.
            var localIds = scene.PageElements.Select(page => page.Id).Concat(scene.Elements.Select(element => element.Id)).ToHashSet();
            foreach (var rule in scene.PageElements.SelectMany(page => page.Interactions)
                         .Concat(scene.Elements.SelectMany(element => element.Interactions)))
                removed += rule.Actions.RemoveAll(action => action.Type == InteractionActionType.Scene
                    ? !sceneIds.Contains(action.TargetId) : !localIds.Contains(action.TargetId));
            foreach (var step in project.GuideSteps.Where(step => step.SceneId == scene.Id))
            {
                // Empty ids are left alone; a dangling id is cleared to "" and counted once.
                if (step.TextElementId.Length > 0 && !localIds.Contains(step.TextElementId)) { step.TextElementId = ""; removed++; }
                if (step.MediaElementId.Length > 0 && !localIds.Contains(step.MediaElementId)) { step.MediaElementId = ""; removed++; }
            }
        }
        // The total counts removed steps, removed actions and cleared id fields together.
        return removed;
    }
    /// <summary>Assigns only documented display properties after name, type and semantic validation.</summary>
    private static void ApplyValue(object target, JsonProperty jsonProperty, JsonSerializerOptions options)
    {
        // The lookup uses the exact, case-sensitive JSON name against the target's public
        // properties.
        var property = target.GetType().GetProperty(jsonProperty.Name) ?? throw new ArgumentException("Display property was not found.");
        // The raw JSON is deserialized into the property's declared type, so a type mismatch
        // throws JsonException before any check below runs.
        var value = JsonSerializer.Deserialize(jsonProperty.Value.GetRawText(), property.PropertyType, options);
        // Only PresentationTheme and AliveSeconds may be set to null.
        if (value is null && jsonProperty.Name is not ("PresentationTheme" or "AliveSeconds"))
            throw new ArgumentException("Display value is required.");
        if (value is string text && text.Length > 10_000) throw new ArgumentException("Display text is too large.");
        // Exactly four corners are required, with finite coordinates and Atv within ±90.
        if (value is List<PagePoint> points && (points.Count != 4 || points.Any(point => !double.IsFinite(point.Ath) || !double.IsFinite(point.Atv) || Math.Abs(point.Atv) > 90)))
            throw new ArgumentException("Picture corners are invalid.");
        // Screen corners are normalized, so both X and Y must lie between 0 and 1 inclusive.
        if (value is List<ScreenPoint> corners && (corners.Count != 4 || corners.Any(point => !double.IsFinite(point.X) || !double.IsFinite(point.Y) || point.X < 0 || point.X > 1 || point.Y < 0 || point.Y > 1)))
            throw new ArgumentException("Picture corners are invalid.");
        // Only Rate, BackgroundOpacity and Atv have ranges here; Ath and any other double only
        // need to be finite.
        if (value is double number && (!double.IsFinite(number) || (jsonProperty.Name == "Rate" && (number < 6 || number > 240)) || (jsonProperty.Name == "BackgroundOpacity" && (number < 0 || number > 1)) || (jsonProperty.Name == "Atv" && Math.Abs(number) > 90)))
            throw new ArgumentException("Numeric display value is invalid.");
        // Unlike Validate, this branch gives BackgroundColor no token exception, so a semantic
        // token set through ApplyValue fails here.
        if (jsonProperty.Name.EndsWith("Color") && value is string color && !Regex.IsMatch(color, HexColor))
            throw new ArgumentException("Color must be #RRGGBB or #AARRGGBB.");
        // SetValue throws ArgumentException if the property has no setter.
        property.SetValue(target, value);
    }
}
