using GarreZa.Models;

namespace AppHost;

internal static class RichTextImage
{
    internal static void Render(PageElement element, string path) => throw new NotImplementedException();
    internal static void CopyFrame(string source, string destination) => throw new NotImplementedException();
}
