/*
 * Installs FFmpeg and ffprobe for the current platform by downloading one or more zip packages
 * into a randomly named staging folder beside the target. Each package is checked against a
 * SHA-256 digest read from a sibling ".sha256" URL, and only the two executables are extracted
 * from it. Each extracted tool is then run with -version, and the staging folder is swapped into
 * place. InstallAsync runs InstallToDirectoryAsync on the thread pool; that method calls
 * GetDownloadUrls, then ReadExpectedHashAsync and ExtractArchive for each package in turn. IsReady
 * returns early when both tools already exist, and progress runs from 0 to 90 across downloads,
 * then jumps to 100 after the move.
 */
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text.RegularExpressions;

namespace GarreZa.Services;

public static class FfmpegInstaller
{
    /// <summary>
    /// On macOS this resolves under the user's Library/Application Support/GarreZa folder.
    /// Elsewhere it sits beside the process executable, stepping up one level when that folder is
    /// named Contents, so /X.app/Contents gives /X.app/ffmpeg/ffmpeg.
    /// </summary>
    public static string InstallDirectory
    {
        get
        {
            if (OperatingSystem.IsMacOS())
            {
                var support = new[]
                {
                    Environment.GetFolderPath(Environment.SpecialFolder.UserProfile),
                    "Library",
                    "Application Support",
                    "GarreZa",
                    "ffmpeg",
                    "ffmpeg"
                };
                return Path.Combine(support);
            }

            var baseDir = Path.GetDirectoryName(Environment.ProcessPath) ?? AppContext.BaseDirectory;
            if (Path.GetFileName(baseDir).Equals("Contents", StringComparison.OrdinalIgnoreCase))
                baseDir = Path.GetDirectoryName(baseDir)!;
            return Path.Combine(baseDir, "ffmpeg", "ffmpeg");
        }
    }

    /// <summary>
    /// Both the given executable and an ffprobe in the same folder are required, so an ffmpeg alone
    /// counts as not ready and triggers a fresh install.
    /// </summary>
    public static bool IsReady(string executable) => !string.IsNullOrWhiteSpace(executable) && File.Exists(executable) && File.Exists(Path.Combine(Path.GetDirectoryName(executable)!, OperatingSystem.IsWindows() ? "ffprobe.exe" : "ffprobe"));

    /// <summary>
    /// Windows yields one archive holding both tools, while macOS yields two, one per tool. The
    /// windows flag is tested first, so architecture matters only when it is false, and anything
    /// other than X64 or Arm64 throws.
    /// </summary>
    internal static string[] GetDownloadUrls(bool windows, Architecture architecture)
    {
        if (windows) return ["https://github.com/BtbN/FFmpeg-Builds/releases/download/latest/ffmpeg-master-latest-win64-gpl.zip"];
        if (architecture is not Architecture.X64 and not Architecture.Arm64)
            throw new PlatformNotSupportedException("Platform non supportée pour l’installation automatique de FFmpeg.");
        var prefix = "https://ffmpeg-builds.example/redirect/latest/macos/" + (architecture == Architecture.Arm64 ? "arm64" : "amd64") + "/release/";
        return [prefix + "ffmpeg.zip", prefix + "ffprobe.zip"];
    }

    public static Task<string> InstallAsync(IProgress<VideoExportProgress>? progress = null, CancellationToken token = default)
        => Task.Run(() => InstallToDirectoryAsync(InstallDirectory, progress, token), token);

    /// <summary>
    /// Returns the full ffmpeg path inside target, which must have a parent directory. Staging sits
    /// in that same parent so the final Directory.Move stays on one volume.
    /// </summary>
    internal static async Task<string> InstallToDirectoryAsync(string target, IProgress<VideoExportProgress>? progress = null, CancellationToken token = default)
    {
        if (!OperatingSystem.IsWindows() && !OperatingSystem.IsMacOS()) throw new PlatformNotSupportedException("La Preview/MAC est indisponible sous Linux/Synology.");
        var executableName = OperatingSystem.IsWindows() ? "ffmpeg.exe" : "ffmpeg";
        if (IsReady(Path.Combine(target, executableName))) return Path.Combine(target, executableName);

        var targetParent = Path.GetDirectoryName(target)!;
        // Only access-denied errors while creating the parent are rewrapped with guidance; other
        // exceptions pass through unchanged.
        try { Directory.CreateDirectory(targetParent); }
        catch (UnauthorizedAccessException ex) { throw new IOException("FFmpeg est installé dans le dossier applicatif. Sauvegardez l’application dans un emplacement inscriptible, puis relancez l’installation automatique.", ex); }
        var staging = Path.Combine(targetParent, ".ffmpeg-install-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(staging);
        try
        {
        using var http = new HttpClient { Timeout = TimeSpan.FromMinutes(30) };
        http.DefaultRequestHeaders.UserAgent.ParseAdd("GarreZaIntegrityUpdater/1.0");
        var urls = GetDownloadUrls(OperatingSystem.IsWindows(), RuntimeInformation.OSArchitecture);
        for (var index = 0; index < urls.Length; index++)
        {
            // ResponseHeadersRead lets the body be streamed; the digest is fetched and validated
            // before any body bytes are read.
            using var response = await http.GetAsync(urls[index], HttpCompletionOption.ResponseHeadersRead, token);
            var expectedHash = await ReadExpectedHashAsync(http, response, token);
            var package = Path.Combine(staging, $"package-{index}.zip");
            var total = response.Content.Headers.ContentLength;
            long read = 0;
            await using (var source = await response.Content.ReadAsStreamAsync(token))
            {
                await using var destination = File.Create(package);
                var buffer = new byte[128 * 1024];
                var report = Stopwatch.StartNew();
                int n;
                while ((n = await source.ReadAsync(buffer, token)) > 0)
                {
                    read += n;
                    // Caps each package at 1 GiB of bytes actually received, whatever
                    // Content-Length claims.
                    if (read > 1_073_741_824) throw new IOException("Archive trop volumineuse.");
                    await destination.WriteAsync(buffer.AsMemory(0, n), token);
                    // Reports at most every 150 ms, inside this package's slice of 0–90. With two
                    // URLs, halfway through the second gives 90*(1+0.5)/2 = 67.5. When the length
                    // is unknown, the percentage is null.
                    if (report.ElapsedMilliseconds >= 150)
                    {
                        progress?.Report(new VideoExportProgress($"Téléchargement FFmpeg {index + 1}/{urls.Length}… {read / 1048576d:0} Mio", total > 0 ? 90d * (index + (double)read / total.Value) / urls.Length : null, "FFmpeg"));
                        report.Restart();
                    }
                }
            }
            // Pins progress to the end of this package's slice, for example 45 after the first of
            // two.
            progress?.Report(new VideoExportProgress("Téléchargement FFmpeg terminé", 90d * (index + 1) / urls.Length, "FFmpeg"));
            await using (var verified = File.OpenRead(package))
            {
                // Hashes the file as written to disk and compares the hex case-insensitively; a
                // mismatch throws, and the finally block removes staging.
                if (!Convert.ToHexString(await SHA256.HashDataAsync(verified, token)).Equals(expectedHash, StringComparison.OrdinalIgnoreCase)) throw new IOException("Archive FFmpeg corrompue.");
            }
            // Tools land directly in the staging root and the zip is deleted, so the folder that
            // becomes target holds only the tools and the marker file.
            ExtractArchive(package, staging, OperatingSystem.IsWindows(), token);
            File.Delete(package);
        }

        var installed = new[] { executableName, OperatingSystem.IsWindows() ? "ffprobe.exe" : "ffprobe" };
        foreach (var name in installed)
        {
            var path = Path.Combine(staging, name);
            if (!File.Exists(path)) throw new IOException("Archive FFmpeg incomplète : " + name);
            // Extraction writes plain files, so execute permission (0755) is set before the tool
            // is launched.
            if (!OperatingSystem.IsWindows()) File.SetUnixFileMode(path, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute | UnixFileMode.GroupRead | UnixFileMode.GroupExecute | UnixFileMode.OtherRead | UnixFileMode.OtherExecute);
            var start = new ProcessStartInfo(path) { UseShellExecute = false, CreateNoWindow = true, RedirectStandardOutput = true, RedirectStandardError = true };
            start.ArgumentList.Add("-version");
            using var version = Process.Start(start) ?? throw new IOException("FFmpeg n’a pas pu démarrer : " + name);
            // The linked source kills the process tree after 20 seconds or on caller cancellation.
            // The wait itself uses None so it always ends at process exit; only caller
            // cancellation is rethrown afterwards.
            using var cancelVersion = CancellationTokenSource.CreateLinkedTokenSource(token);
            cancelVersion.CancelAfter(TimeSpan.FromSeconds(20));
            using var cancellation = cancelVersion.Token.Register(() => { try { version.Kill(true); } catch (InvalidOperationException) { } });
            // Both pipes are drained concurrently so a full output buffer cannot stall the child
            // before it exits.
            var outputTask = version.StandardOutput.ReadToEndAsync();
            var errorTask = version.StandardError.ReadToEndAsync();
            await version.WaitForExitAsync(CancellationToken.None);
            await outputTask;
            var errorOutput = await errorTask;
            token.ThrowIfCancellationRequested();
            if (version.ExitCode != 0) throw new IOException("FFmpeg n’a pas passé la validation : " + errorOutput);
        }

        // The marker file lists the source URLs, one per line.
        await File.WriteAllTextAsync(Path.Combine(staging, ".dorralor-ffmpeg.json"), string.Join(Environment.NewLine, urls) + "\n", token);
        token.ThrowIfCancellationRequested();
        string? backup = null;
        // An existing target is moved aside rather than deleted. If moving staging in fails, the
        // backup is restored only when the target path is still free.
        if (Directory.Exists(target))
        {
            backup = target + ".previous-" + Guid.NewGuid().ToString("N");
            Directory.Move(target, backup);
        }
        try { Directory.Move(staging, target); }
        catch
        {
            if (backup != null && !Directory.Exists(target)) Directory.Move(backup, target);
            throw;
        }
        progress?.Report(new VideoExportProgress("FFmpeg installé", 100, "FFmpeg"));
        return Path.Combine(target, executableName);
        }
        finally { if (Directory.Exists(staging)) try { Directory.Delete(staging, true); } catch (IOException) { } }
    }

    internal static async Task<string> ReadExpectedHashAsync(HttpClient client, HttpResponseMessage response, CancellationToken token = default)
    {
        if (!response.IsSuccessStatusCode) throw new IOException($"Release BtbN inaccessible (HTTP {(int)response.StatusCode}).");
        var requestUri = response.RequestMessage?.RequestUri;
        if (requestUri?.Scheme != Uri.UriSchemeHttps) throw new IOException("URL FFmpeg non HTTPS.");
        var verification = new UriBuilder(requestUri!) { Path = requestUri!.AbsolutePath + ".sha256", Query = "", Fragment = "" }.Uri;
        using var hashResponse = await client.GetAsync(verification, token);
        if (!hashResponse.IsSuccessStatusCode) throw new IOException($"Hash FFmpeg inaccessible (HTTP {(int)hashResponse.StatusCode}).");
        if (hashResponse.RequestMessage?.RequestUri?.Scheme != Uri.UriSchemeHttps) throw new IOException("URL hash FFmpeg non HTTPS.");
        var match = Regex.Match(await hashResponse.Content.ReadAsStringAsync(token), "^([a-f0-9]{64})  .*$");
        if (!match.Success) throw new IOException("Hash FFmpeg invalide.");
        return match.Groups[1].Value;
    }

    /// <summary>
    /// Flattens each entry path to its last segment and extracts only the tool names, with .exe
    /// names matched case-insensitively on any platform. It rejects any matched entry over 512 MiB
    /// or one marked as a Unix symlink (0xA000 in the mode bits held in the upper 16 bits of
    /// ExternalAttributes). A second ffmpeg aborts, while a later ffprobe is skipped so the first
    /// one wins.
    /// </summary>
    internal static void ExtractArchive(string zipPath, string destination, bool windows, CancellationToken token = default)
    {
        using var archive = ZipFile.OpenRead(zipPath);
        foreach (var entry in archive.Entries)
        {
            var name = entry.FullName.Replace('\\', '/').Split('/').Last();
            if (name != (windows ? "ffmpeg.exe" : "ffmpeg") && name != (windows ? "ffprobe.exe" : "ffprobe")
                && !name.Equals("ffmpeg.exe", StringComparison.OrdinalIgnoreCase) && !name.Equals("ffprobe.exe", StringComparison.OrdinalIgnoreCase)) continue;
            if (entry.Length > 512L * 1024 * 1024 || ((entry.ExternalAttributes >> 16) & 0xF000) == 0xA000) throw new IOException("Archive FFmpeg invalide.");
            var output = Path.Combine(destination, name);
            if (File.Exists(output))
            {
                if (!name.StartsWith("ffprobe", StringComparison.OrdinalIgnoreCase)) throw new IOException("Plusieurs ffmpeg trouvés dans l’archive.");
                continue;
            }
            using var input = entry.Open();
            using var outputStream = new FileStream(output, FileMode.CreateNew, FileAccess.Write);
            var buffer = new byte[128 * 1024];
            int chunk;
            while ((chunk = input.Read(buffer, 0, buffer.Length)) > 0)
            {
                // Cancellation is checked once per 128 KiB chunk written.
                token.ThrowIfCancellationRequested();
                outputStream.Write(buffer, 0, chunk);
            }
        }
    }
}
