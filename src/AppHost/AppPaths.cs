using System;
using System.IO;
using System.Linq;

namespace AppHost;

/// <summary>Resolves the folder that holds the application's bundled content.</summary>
internal static class AppPaths
{
    public static string Directory
    {
        get
        {
            // When the application runs from a bundle's code folder, the content sits in its parent.
            var baseDirectory = new DirectoryInfo(AppContext.BaseDirectory);
            // A content marker file is required as well, so a folder that only shares the name
            // does not redirect content lookup.
            if (baseDirectory.Name.Equals(Localized.Strings.BundleCodeFolderName(), StringComparison.OrdinalIgnoreCase) && baseDirectory.Parent is { } contentDirectory &&
                File.Exists(Path.Combine(contentDirectory.FullName, Localized.Strings.ContentMarkerFileName())))
                return contentDirectory.FullName;
            // Otherwise content is taken from the folder the application runs from.
            return baseDirectory.FullName;
        }
    }
}
