/*
 * Builds an unformatted XML string from copies of a scene's image, view and data children, keeping
 * their order.
 */
using System.Xml.Linq;

namespace GarreZa.Services;

public static class PanoramaComparison
{
    public static string SceneXml(XElement scene) => new XElement("s",
        scene.Elements().Where(b => b.Name.LocalName is "image" or "view" or "data")
            .Select(b => new XElement(b)))
        .ToString(SaveOptions.DisableFormatting);
}
