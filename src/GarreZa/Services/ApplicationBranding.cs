using App.Resources;

namespace GarreZa.Services;

/// <summary>Names of the product's folders and files that the library and the host share.</summary>
public static class ApplicationBranding
{
    /// <summary>Folder under the temp directory that holds this build's previews.</summary>
    public const string BuildVariant = "GarreZa";
    /// <summary>The tour's entry file in an export or preview folder, as the host names it.</summary>
    public static string TourEntryFileName => ResourceStrings.LoadString383();
    /// <summary>The viewer template folder under the resources root, as the host names it.</summary>
    public static string KrpanoResourcesFolder => ResourceStrings.LoadString151();
    /// <summary>The HTML page of the viewer template; its presence marks the template folder.</summary>
    public const string HtmlViewerFile = "tour.html";
}
