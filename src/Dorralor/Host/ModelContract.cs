/*
 * Describes the public model types that sit in TourProject's namespace, and applies JSON patches
 * to model instances. Schema reads each type through reflection, builds one instance to get its
 * default values, and labels each editable property with Describe and Range. Patch deserializes
 * and validates every requested field first, checks the cross-field order rules against the values
 * the request would leave, and only then writes all fields and passes the changed names to
 * MediaInput.Changes. Validate recurses through lists and nested model objects using
 * ValidateValueObject, so a whole subtree is checked before any write. EditableProperties sets the
 * property set for both the schema and the patch path.
 */
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using App.Resources;
using GarreZa.Models;
using GarreZa.Services;

namespace Dorralor.Host;

/// <summary>Hand-rolled native schema. GarreZa.Models is the single source of truth.</summary>
public static class ModelContract
{
    /// <summary>
    /// Returns an anonymous object. Under models, each type name maps to a fields array; each field
    /// has its name, a type label, its default value read from a fresh instance, and min/max. Under
    /// enums, each enum name maps to its member names. min and max are null when Range has no
    /// limits for that name.
    /// </summary>
    public static object Schema()
    {
        // Public types from TourProject's assembly and namespace. The same sequence is filtered
        // again for enums in the return value.
        var types = typeof(TourProject).Assembly.GetTypes()
            .Where(c => c.Namespace == typeof(TourProject).Namespace && c.IsPublic);
        var models = new Dictionary<string, object>();
        // Lists classes with a public parameterless constructor. HotspotIconAnimation has no such
        // constructor and is added by name.
        foreach (var type in types.Where(c => c.IsClass && (c.GetConstructor(Type.EmptyTypes) != null || c == typeof(HotspotIconAnimation))))
        {
            // HotspotIconAnimation reports the defaults that come from string.Empty and three
            // zeros. Every other type reports the values its parameterless constructor sets.
            var instance = type == typeof(HotspotIconAnimation) ? new HotspotIconAnimation(string.Empty, 0, 0, 0) : Activator.CreateInstance(type)!;
            var fields = EditableProperties(type).Select(property => new
            {
                name = property.Name,
                type = Describe(property.PropertyType),
                value = property.GetValue(instance),
                min = Range(property.Name, type.Name)?.min,
                max = Range(property.Name, type.Name)?.max
            }).ToArray();
            models[type.Name] = new { fields };
        }
        return new
        {
            models,
            enums = types.Where(c => c.IsEnum).ToDictionary(c => c.Name, c => Enum.GetNames(c))
        };
    }

    /// <summary>
    /// Property lookup in Patch and the recursion in ValidateValueObject both use this filter. A
    /// property that has a set accessor and no JsonIgnore attribute can be patched, and it also
    /// appears in the schema.
    /// </summary>
    public static IEnumerable<PropertyInfo> EditableProperties(Type type)
    {
        return type.GetProperties().Where(property => property.CanWrite &&
                                                       property.GetCustomAttribute<JsonIgnoreAttribute>() == null);
    }

    /// <summary>
    /// Labels come out as a plain type name with suffixes. Examples: int? gives "number?",
    /// List&lt;string&gt; gives "text[]", and List&lt;double?&gt; gives "number?[]". Any other type
    /// falls back to its CLR Name, so enum and model labels match the keys used under enums and
    /// models.
    /// </summary>
    private static string Describe(Type type)
    {
        var nullable = Nullable.GetUnderlyingType(type);
        if (nullable != null) return Describe(nullable) + "?";
        if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Describe(type.GenericTypeArguments[0]) + "[]";
        if (type == typeof(string)) return "text";
        if (type == typeof(bool)) return "boolean";
        if (type == typeof(double) || type == typeof(int)) return "number";
        return type.Name;
    }

    /// <summary>
    /// All fields are deserialized and validated before any is written, so a bad field throws with
    /// the target still untouched by this request. The FOV and AOV order checks compare the values
    /// that the request would leave, also before any write.
    /// </summary>
    public static void Patch(object target, JsonElement values)
    {
        // The request must be a JSON object. An array or a scalar is rejected before any field is
        // read.
        if (values.ValueKind != JsonValueKind.Object) throw new ArgumentException("Request values are invalid.");
        // Writes are buffered here so that any failure in the loop leaves the target unchanged.
        var writes = new List<(PropertyInfo property, object? value)>();
        foreach (var item in values.EnumerateObject())
        {
            // Names are matched case-sensitively, so a key that differs only in letter case is
            // rejected as unknown.
            var property = EditableProperties(target.GetType()).FirstOrDefault(candidate => candidate.Name == item.Name);
            // Id is the mutation address and stays read-only.
            if (property == null || property.Name == nameof(SceneElement.Id))
                throw new ArgumentException("Unknown or read-only model field " + item.Name);
            // The property's own type and the RpcServer.Json options drive deserialization.
            // Malformed JSON throws from the serializer before any write.
            var value = JsonSerializer.Deserialize(item.Value.GetRawText(), property.PropertyType, RpcServer.Json);
            // Null is accepted only where AllowsNull says the property is nullable.
            if (value == null && !AllowsNull(property))
                throw new ArgumentException("Required model field is missing " + item.Name);
            Validate(property.Name, value, target.GetType().Name);
            writes.Add((property, value));
        }
        // Gives the pending double for a name if the request writes one, and otherwise the current
        // value. Example: the view holds FovMin 30 and FovMax 90, and the request is
        // {"FovMin":120}. Final gives 90 for max and 120 for min, so the check throws.
        double Final(string name, double current) => writes.FirstOrDefault(w => w.property.Name == name).value is double written ? written : current;
        if (target is TourView view && Final(nameof(TourView.FovMax), view.FovMax) < Final(nameof(TourView.FovMin), view.FovMin)) throw new ArgumentException("FovMax must be greater than or equal to FovMin.");
        if (target is ViewLimit limit && Final(nameof(ViewLimit.VAovMax), limit.VAovMax) < Final(nameof(ViewLimit.VAovMin), limit.VAovMin)) throw new ArgumentException("VAovMax must be greater than or equal to VAovMin.");
        // Content is reset only when the element type really changes. This runs before the write
        // loop, so any other field in the same request still gets its requested value after the
        // reset.
        if (target is SceneElement element && writes.FirstOrDefault(w => w.property.Name == nameof(SceneElement.Type)).value is SceneElementType kind && kind != element.Type)
            HotspotLibrary.ResetContent(element, kind);
        if (target is PageElement slot && writes.FirstOrDefault(w => w.property.Name == nameof(PageElement.Kind)).value is PageElementKind pageKind && pageKind != slot.Kind)
            HotspotLibrary.ResetContent(slot, pageKind);
        // Switching source kind must retire the old source.
        if (target is PageElement webSlot && writes.FirstOrDefault(w => w.property.Name == nameof(PageElement.WebSourceKind)).value is WebSourceKind webKind && webKind != webSlot.WebSourceKind)
            webSlot.Source = webSlot.WebRootPath = string.Empty;
        // Fields are written in request order, only after every check has passed.
        foreach (var write in writes) write.property.SetValue(target, write.value);
        // Receives the names of the written properties only after all of them are applied.
        MediaInput.Changes(target, writes.Select(write => write.property.Name));
    }

    /// <summary>
    /// The owner is the declaring model type's name, which Range uses for owner-specific limits.
    /// Checks run in this order: presentation rules, numeric range, name-specific string values,
    /// enum membership, geometry, text size and path format. After that, list items and model
    /// objects are checked recursively.
    /// </summary>
    public static void Validate(string name, object? value, string owner)
    {
        PresentationValidation.Validate(value);
        if (value is double or int)
        {
            // Both int and double values go through the same finite and range checks as a double.
            var number = Convert.ToDouble(value);
            if (!double.IsFinite(number)) throw new ArgumentException("Number must be finite: " + name);
            var limits = Range(name, owner);
            // These four names, and ScreenAspectRatio (0 means unset), accept 0 even though it lies
            // outside their range. With the (8, 3840) range, 0 and 8 pass, while 5 and 4000 throw.
            if (limits != null && (number < limits.Value.min || number > limits.Value.max) &&
                !((name == ResourceStrings.LoadString183() || name == ResourceStrings.LoadString184() ||
                   name == ResourceStrings.LoadString185() || name == ResourceStrings.LoadString186() ||
                   name == nameof(PageElement.ScreenAspectRatio)) && number == 0))
                throw new ArgumentException("Number is out of range: " + name);
        }
        // For these names the value must be a string equal to one of the listed resource strings.
        // A null value or any other text throws.
        if (name == ResourceStrings.LoadString188() && !(value is string typeName &&
                (typeName == ResourceStrings.LoadString92() || typeName == ResourceStrings.LoadString189() ||
                 typeName == ResourceStrings.LoadString190())))
            throw new ArgumentException(ResourceStrings.LoadString191());
        if (name == ResourceStrings.LoadString192() && !(value is string kindName &&
                (kindName == ResourceStrings.LoadString193() || kindName == ResourceStrings.LoadString194() ||
                 kindName == ResourceStrings.LoadString92() || kindName == ResourceStrings.LoadString190())))
            throw new ArgumentException(ResourceStrings.LoadString195());
        if (name == ResourceStrings.LoadString196() && !(value is string sourceKindName &&
                (sourceKindName == ResourceStrings.LoadString197() || sourceKindName == ResourceStrings.LoadString198())))
            throw new ArgumentException(ResourceStrings.LoadString199());
        // Rejects numbers that deserialize into an enum but match no named member, such as 99 for
        // a three-member enum.
        if (value is Enum enumValue && !Enum.IsDefined(enumValue.GetType(), enumValue))
            throw new ArgumentException(ResourceStrings.LoadString168() + name);
        if (value is IEnumerable<PagePoint> pagePoints)
        {
            var points = pagePoints.ToArray();
            // An empty list is allowed. Otherwise exactly four finite points are required, so
            // three points throw.
            if ((points.Length != 0 && points.Length != 4) ||
                points.Any(p => !double.IsFinite(p.Ath) || !double.IsFinite(p.Atv)))
                throw new ArgumentException("PagePoint geometry must be four finite points.");
        }
        // Unlike PagePoint, an empty list is rejected here. Each coordinate must lie within 0 to 1
        // inclusive, so X = 1.2 throws.
        if (value is IEnumerable<ScreenPoint> screenPoints &&
            (screenPoints.Count() != 4 || screenPoints.Any(p => !double.IsFinite(p.X) || !double.IsFinite(p.Y) ||
                                                              p.X < 0 || p.X > 1 || p.Y < 0 || p.Y > 1)))
            throw new ArgumentException("ScreenPoint warp geometry must be four finite normalized points.");
        // The limit is one million characters.
        if (value is string text && text.Length > 1_000_000)
            throw new ArgumentException("Text value is too large.");
        // Any name containing "Path", plus three listed names, must be empty or an absolute path:
        // drive-rooted such as C:\ or C:/, a UNC path starting with \\, or rooted at / as on macOS
        // and Linux. Control characters are not allowed anywhere after the root. BackgroundColor
        // holds a colour and is never taken for a path.
        if ((name.Contains("Path") || name == ResourceStrings.LoadString204() || name == ResourceStrings.LoadString205() ||
             name == ResourceStrings.LoadString206()) && name != nameof(PageElement.BackgroundColor) &&
            value is string path && !System.Text.RegularExpressions.Regex.IsMatch(path, @"^(([A-Za-z]:[\\/]|\\\\|/)[^\x00-\x1F]+)?$"))
            throw new ArgumentException("Must be an absolute media or web path.");
        // Strings are excluded because a string is itself an enumerable of chars. Every other
        // collection must have non-null items, and each item is validated as a value object.
        if (value is System.Collections.IEnumerable items && value is not string)
        {
            foreach (var child in items)
            {
                if (child == null) throw new ArgumentException("List contains a null item: " + name);
                ValidateValueObject(child);
            }
        }
        else if (value != null)
        {
            ValidateValueObject(value);
        }
    }

    /// <summary>
    /// Enums and types from other namespaces get only the presentation check. A model object has
    /// its own FOV and AOV order checked on its current values, and then every editable property is
    /// validated under that object's type name.
    /// </summary>
    private static void ValidateValueObject(object value)
    {
        PresentationValidation.Validate(value);
        if (value.GetType().Namespace != typeof(TourProject).Namespace || value is Enum) return;
        if (value is TourView valueView && valueView.FovMax < valueView.FovMin)
            throw new ArgumentException("FovMax must be greater than or equal to FovMin.");
        if (value is ViewLimit valueLimit && valueLimit.VAovMax < valueLimit.VAovMin)
            throw new ArgumentException("VAovMax must be greater than or equal to VAovMin.");
        foreach (var property in EditableProperties(value.GetType()))
        {
            var item = property.GetValue(value);
            // Applies the same null rule that Patch uses for top-level fields.
            if (item == null && !AllowsNull(property)) throw new ArgumentException("Required model field is missing " + property.Name);
            Validate(property.Name, item, value.GetType().Name);
        }
    }

    /// <summary>
    /// Nullable&lt;T&gt; always allows null. A reference type allows null only when it is annotated
    /// as nullable. A property compiled without nullable annotations reads as Unknown and is
    /// treated as required.
    /// </summary>
    private static bool AllowsNull(PropertyInfo property)
    {
        if (Nullable.GetUnderlyingType(property.PropertyType) != null) return true;
        return !property.PropertyType.IsValueType && new NullabilityInfoContext().Create(property).ReadState == NullabilityState.Nullable;
    }

    /// <summary>
    /// The first match wins, and the two owner-specific rules come first. One owner gets (0.001,
    /// 100000) for a name that is (0.05, 2) everywhere else. Another owner gets null for a name
    /// that is (-180, 180) elsewhere, so that name is unbounded on that owner. Bounds are
    /// inclusive: for a (0, 1) name, 1 passes and 1.0001 throws. Null means no range check.
    /// </summary>
    private static (double min, double max)? Range(string name, string owner)
    {
        if (owner == ResourceStrings.LoadString210() && name == ResourceStrings.LoadString211()) return (0.001, 100000);
        if (owner == ResourceStrings.LoadString212() && name == ResourceStrings.LoadString213()) return null;

        bool Is(params string[] names) => names.Contains(name);

        if (Is(ResourceStrings.LoadString213(), ResourceStrings.LoadString216(), ResourceStrings.LoadString220(),
               ResourceStrings.LoadString228(), ResourceStrings.LoadString231())) return (-180, 180);
        if (Is(ResourceStrings.LoadString214(), ResourceStrings.LoadString217(), ResourceStrings.LoadString221(),
               ResourceStrings.LoadString232(), ResourceStrings.LoadString233(), ResourceStrings.LoadString234())) return (-90, 90);
        if (Is(ResourceStrings.LoadString236())) return (-85, 85);
        if (Is(ResourceStrings.LoadString237())) return (0, 6);
        if (Is(ResourceStrings.LoadString218())) return (1, 24);
        if (Is(ResourceStrings.LoadString241())) return (0, 10000);
        if (Is(ResourceStrings.LoadString246())) return (0.02, 2);
        if (Is(ResourceStrings.LoadString242())) return (0, 10);
        if (Is(ResourceStrings.LoadString247())) return (-20, 20);
        if (Is(ResourceStrings.LoadString251())) return (0, 360);
        if (Is(ResourceStrings.LoadString219())) return (0.01, 10);
        if (Is(ResourceStrings.LoadString222(), ResourceStrings.LoadString223(), ResourceStrings.LoadString224())) return (-10000000, 10000000);
        if (Is(ResourceStrings.LoadString252())) return (0.01, 100);
        if (Is(ResourceStrings.LoadString254())) return (-360, 360);
        if (Is(ResourceStrings.LoadString255())) return (0, 1.733);
        if (Is(ResourceStrings.LoadString259(), ResourceStrings.LoadString225(), ResourceStrings.LoadString248(),
               ResourceStrings.LoadString249(), ResourceStrings.LoadString253(), ResourceStrings.LoadString260(),
               ResourceStrings.LoadString94(), ResourceStrings.LoadString96(), ResourceStrings.LoadString230(),
               ResourceStrings.LoadString235())) return (0, 1);
        if (Is(ResourceStrings.LoadString183(), ResourceStrings.LoadString184(), ResourceStrings.LoadString185(),
               ResourceStrings.LoadString186())) return (8, 3840);
        if (Is(ResourceStrings.LoadString262(), ResourceStrings.LoadString229())) return (6, 240);
        if (Is(ResourceStrings.LoadString243())) return (10, 96);
        if (Is(ResourceStrings.LoadString244(), ResourceStrings.LoadString250())) return (0, 100);
        if (Is(ResourceStrings.LoadString245())) return (0, 30);
        if (Is(ResourceStrings.LoadString238())) return (0, 200);
        // In effect this is only a non-negative check, since the upper bound cannot be exceeded by
        // a finite double.
        if (Is(ResourceStrings.LoadString239())) return (0, double.MaxValue);
        if (Is(ResourceStrings.LoadString215(), ResourceStrings.LoadString226(), ResourceStrings.LoadString227())) return (1, 179);
        if (Is(ResourceStrings.LoadString211())) return (0.05, 2);
        if (Is(ResourceStrings.LoadString263())) return (0.01, 5);
        if (Is(ResourceStrings.LoadString256(), ResourceStrings.LoadString257(), ResourceStrings.LoadString258(),
               ResourceStrings.LoadString261(), ResourceStrings.LoadString264(), ResourceStrings.LoadString265())) return (1, 10000);
        // The bound here is int.MaxValue, so doubles above it are rejected even though they are
        // finite.
        if (Is(ResourceStrings.LoadString240())) return (0, int.MaxValue);
        return null;
    }
}
