using System.Security.Cryptography;
using AppHost;

namespace GarreZa.Services;

/// <summary>
/// Checks that the release's files are the ones it was built with. The build writes a manifest
/// beside the program, one "SHA-256  relative path" line per file.
/// </summary>
public static class ReleaseIntegrity
{
    public const string ManifestFileName = "release.sha256";

    public static void RequireValid()
    {
        var folder = AppPaths.Directory;
        var manifest = Path.Combine(folder, ManifestFileName);
        if (!File.Exists(manifest)) throw new InvalidDataException("发布清单缺失，程序文件无法校验。");
        foreach (var line in File.ReadAllLines(manifest).Where(line => line.Trim().Length > 0))
        {
            var parts = line.Split("  ", 2);
            var file = Path.Combine(folder, parts.Length == 2 ? parts[1].Trim() : "");
            if (parts.Length != 2 || !File.Exists(file))
                throw new InvalidDataException("程序文件缺失：" + (parts.Length == 2 ? parts[1].Trim() : line));
            using var stream = File.OpenRead(file);
            if (!Convert.ToHexString(SHA256.HashData(stream)).Equals(parts[0].Trim(), StringComparison.OrdinalIgnoreCase))
                throw new InvalidDataException("程序文件已被修改：" + parts[1].Trim());
        }
    }
}
