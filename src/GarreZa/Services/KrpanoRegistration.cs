/*
 * Registers an external tool binary and validates signed licence replies. EnsureAsync finds the
 * tool and passes three steps to RegisterWithCallbacks: write the platform registration, request a
 * code from the licence service, and activate that code. A shared semaphore lets only one
 * registration attempt run at a time, and every tool invocation goes through RunAsync with a
 * 20-second limit. LicenseProtocol checks an RSA-signed JSON payload against product, machine,
 * nonce and a short validity window, and TryRegistrationCode extracts a code only from a payload
 * that passes those checks and is bound to the given identity.
 */
using System.Diagnostics;

namespace GarreZa.Services;

public static class KrpanoRegistration
{
    /// <summary>
    /// The gate is process-wide, so concurrent callers never run the tool or move key files at the
    /// same time.
    /// </summary>
    private static readonly SemaphoreSlim WriteGate = new(1, 1);

    public static async Task<bool> EnsureAsync(string? dataRoot = null)
    {
        var tool = PanoToolService.FindToolPath(); if (!File.Exists(tool)) return false;
        // Only on macOS with a data root is the key kept, under dataRoot/license; otherwise the
        // written key file is deleted afterwards.
        var licenseRoot = OperatingSystem.IsMacOS() && dataRoot is not null ? Path.Combine(dataRoot, "license") : null;
        // Process-start and file-move failures of these types return false instead of propagating.
        try { return await RegisterWithCallbacks(tool, v => WritePlatformRegistrationAsync(v, licenseRoot), LicenseService.FetchRegistrationCodeAsync, ActivateSharedLicenseAsync); }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException or System.ComponentModel.Win32Exception or InvalidOperationException) { return false; }
    }

    /// <summary>
    /// The write step is tried first. The code is requested and activated only if that write fails,
    /// and then the write is retried. A null or blank code, or a failed activation, yields false
    /// without a second write.
    /// </summary>
    internal static async Task<bool> RegisterWithCallbacks(string binary, Func<string, Task<bool>> write, Func<Task<string?>> request, Func<string, string, Task<bool>> activate)
    {
        await WriteGate.WaitAsync(); try
        {
            if (await write(binary)) return true; var code = await request(); return !string.IsNullOrWhiteSpace(code) && await activate(binary, code) && await write(binary);
        }
        finally { WriteGate.Release(); }
    }

    private static async Task<bool> WritePlatformRegistrationAsync(string binary, string? destination = null)
    {
        // A fresh GUID in the name keeps a file left over from an earlier run from counting as
        // this run's output.
        var path = Path.Combine(Path.GetTempPath(), "dorralor-krpano-" + Guid.NewGuid().ToString(Localized.Strings.CompactGuidFormat()) + ".key");
        try
        {
            // Success needs exit code 0 plus an output file that exists and is not empty.
            if (!await RunAsync(binary, ["-licencecmd", "identify", Localized.Strings.OutputFileOption() + path]) || !File.Exists(path) || new FileInfo(path).Length == 0) return false;
            // The move overwrites any existing key; after it the temp path is gone, so the finally
            // block deletes nothing.
            if (destination is not null) { Directory.CreateDirectory(destination); File.Move(path, Path.Combine(destination, "dorralor.key"), true); }
            return true;
        }
        finally { if (File.Exists(path)) File.Delete(path); }
    }

    private static async Task<bool> ActivateSharedLicenseAsync(string binary, string code)
    {
        if (!await RunAsync(binary, [Localized.Strings.RegisterCommand(), code])) return false;
        // No destination is passed here, so this key file is deleted; the caller's later write
        // stores the kept copy.
        return await WritePlatformRegistrationAsync(binary);
    }

    private static async Task<bool> RunAsync(string path, string[] arguments)
    {
        // Pass each argument separately; never interpolate paths or codes into shell syntax.
        var info = new ProcessStartInfo(path)
        {
            WorkingDirectory = Path.GetDirectoryName(path)!, UseShellExecute = false, CreateNoWindow = true,
            RedirectStandardOutput = true, RedirectStandardError = true,
        };
        foreach (var a in arguments) info.ArgumentList.Add(a);
        using var process = Process.Start(info); if (process is null) return false;
        // Both streams are read before waiting, so a full pipe buffer cannot stall the child
        // process.
        var stdout = process.StandardOutput.ReadToEndAsync(); var stderr = process.StandardError.ReadToEndAsync();
        using var cancel = new CancellationTokenSource(TimeSpan.FromSeconds(20));
        var timedOut = false;
        try { await process.WaitForExitAsync(cancel.Token); }
        catch (OperationCanceledException) { timedOut = true; }
        // On timeout the whole process tree is killed and both readers drained, so ExitCode is
        // read only after a normal exit.
        if (timedOut) { process.Kill(entireProcessTree: true); await process.WaitForExitAsync(); await Task.WhenAll(stdout, stderr); return false; }
        await Task.WhenAll(stdout, stderr); return process.ExitCode == 0;
    }
}

public static partial class LicenseProtocol
{
    public const string Product = "garreza";
    /// <summary>
    /// issuedAt may be at most 60 seconds ahead of now, and the lifetime must be 1 to 300 seconds.
    /// For example, issued 1000 and expires 1300 pass at now 1299 but fail at now 1300.
    /// </summary>
    public static bool Verify(string payload, string signature, string publicKey, string machine, string nonce, DateTimeOffset now)
    {
        try
        {
            var message = Convert.FromBase64String(payload);
            using var rsa = System.Security.Cryptography.RSA.Create();
            rsa.ImportFromPem(publicKey);
            if (!rsa.VerifyData(message, Convert.FromBase64String(signature), System.Security.Cryptography.HashAlgorithmName.SHA256, System.Security.Cryptography.RSASignaturePadding.Pkcs1)) return false;
            using var document = System.Text.Json.JsonDocument.Parse(message);
            var r = document.RootElement;
            var issued = r.GetProperty("issuedAt").GetInt64();
            var expires = r.GetProperty("expiresAt").GetInt64();
            return r.GetProperty("product").GetString() == Product && r.GetProperty("machine").GetString() == machine
                && r.GetProperty("nonce").GetString() == nonce && r.GetProperty("valid").GetBoolean()
                && issued <= now.ToUnixTimeSeconds() + 60 && expires > now.ToUnixTimeSeconds() && expires > issued && expires - issued <= 300;
        }
        catch (Exception ex) when (ex is System.Security.Cryptography.CryptographicException or FormatException or System.Text.Json.JsonException
            or InvalidOperationException or KeyNotFoundException or ArgumentException) { return false; }
    }

    // The registration code embedded in the signed check-reply payload (field "registrationCode"),
    // accepted only when the payload verifies and is bound to this identity.
    public static bool TryRegistrationCode(string payload, string signature, string publicKey, string machine, string nonce, string identity, DateTimeOffset now, out string code)
    {
        // The code stays empty on every false return.
        code = "";
        if (!Verify(payload, signature, publicKey, machine, nonce, now)) return false;
        try
        {
            using var document = System.Text.Json.JsonDocument.Parse(Convert.FromBase64String(payload));
            var r = document.RootElement;
            if (r.GetProperty("keyType").GetString() != "standalone") return false;
            if (r.GetProperty("bindingIdHash").GetString() !=
                Convert.ToHexString(System.Security.Cryptography.SHA256.HashData(System.Text.Encoding.UTF8.GetBytes(identity.Trim().ToUpperInvariant()))).ToLowerInvariant()) return false;
            var value = r.GetProperty("registrationCode").GetString();
            // This rejects blank codes, codes over 4096 characters and codes with control
            // characters before they reach the tool's command line.
            if (string.IsNullOrWhiteSpace(value) || value.Length > 4096 || value.Any(char.IsControl)) return false;
            code = value; return true;
        }
        catch (Exception ex) when (ex is System.Text.Json.JsonException or FormatException or KeyNotFoundException or InvalidOperationException) { return false; }
    }
}
