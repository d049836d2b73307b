using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using GarreZa.Models;

namespace GarreZa.Services;

public static partial class LicenseProtocol
{
    /// <summary>
    /// A setting: the environment variable GARREZA_LICENSE_ENDPOINT, else a licence service on
    /// this machine.
    /// </summary>
    public static string LicenseEndpoint => Environment.GetEnvironmentVariable("GARREZA_LICENSE_ENDPOINT") is { Length: > 0 } endpoint
        ? endpoint : "http://localhost:8765/license/check";
    /// <summary>
    /// This build embeds no ticket public key, so LicenseService.IsConfigured is false and every
    /// check refuses before any request.
    /// </summary>
    public const string TicketPublicKeyPem = "";
    public const string EntropyDomain = "garreza-export-v1";
    public const string RequestKind = "license-check";
    public const string RegistrationCodeFlag = "includeRegistrationCode";
    public const string MediaType = "application/json";
    public const string LicensePath = "/license/";
    public const string AttestationPath = "/attest/";
    public const string EditingTicketVault = "editing-ticket";
    /// <summary>Codes that are a device identity (DeviceIdentity.Identity) are sent attested.</summary>
    public static string AttestedCodePrefix => Localized.Strings.DeviceIdentityPrefix();
}

public sealed record RequestEnvelope<TKind, TCode, TMachine, TNonce, TSignature>(TKind Kind, TCode Code, TMachine Machine, TNonce Nonce, TSignature Signature);

public sealed record PermitResult(bool Allowed, string Message, ExportPermit? Permit, DateTimeOffset GraceUntil);

/// <summary>
/// A signed licence ticket kept for editing. The ticket is base64 JSON signed by the licence
/// service; its editing grace counts only while it names this product, machine and code.
/// </summary>
public sealed class LicenseCredential
{
    public string Ticket { get; set; } = "";
    public string Signature { get; set; } = "";

    public bool TryGetExpiry(string publicKeyPem, string machineCode, string code, DateTimeOffset now, out DateTimeOffset graceUntil)
    {
        graceUntil = default;
        try
        {
            var message = Convert.FromBase64String(Ticket);
            using var rsa = RSA.Create();
            rsa.ImportFromPem(publicKeyPem);
            if (!rsa.VerifyData(message, Convert.FromBase64String(Signature), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1)) return false;
            using var document = JsonDocument.Parse(message);
            var root = document.RootElement;
            // The code is bound the way LicenseProtocol.TryRegistrationCode binds an identity.
            var binding = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(code.Trim().ToUpperInvariant()))).ToLowerInvariant();
            if (root.GetProperty("product").GetString() != LicenseProtocol.Product || root.GetProperty("machine").GetString() != machineCode ||
                root.GetProperty("bindingIdHash").GetString() != binding || root.GetProperty("editGraceUntil").ValueKind != JsonValueKind.Number)
                return false;
            var until = DateTimeOffset.FromUnixTimeSeconds(root.GetProperty("editGraceUntil").GetInt64());
            if (until <= now) return false;
            graceUntil = until;
            return true;
        }
        catch (Exception ex) when (ex is CryptographicException or FormatException or JsonException or KeyNotFoundException or
            InvalidOperationException or ArgumentException)
        {
            return false;
        }
    }
}

/// <summary>Runs at most one background editing refresh at a time; a refresh asked for meanwhile is skipped.</summary>
public sealed class EditingGate(Action<Exception>? failed)
{
    private int running;

    public async Task TryRefreshInBackgroundAsync(string code, Func<Task> refresh)
    {
        if (string.IsNullOrWhiteSpace(code) || Interlocked.CompareExchange(ref running, 1, 0) != 0) return;
        try { await refresh(); }
        catch (Exception ex) when (ex is IOException or HttpRequestException or TaskCanceledException) { failed?.Invoke(ex); }
        finally { Volatile.Write(ref running, 0); }
    }
}

/// <summary>
/// Keeps the last allowed result for a code until its grace ends. An export always asks again,
/// because its permit is tied to one project and destination.
/// </summary>
public sealed class PermitCache(TimeProvider? clock)
{
    private readonly object gate = new();
    private (string Code, PermitResult Result)? last;

    public async Task<PermitResult> GetPermitAsync(string code, bool export, Func<Task<PermitResult>> validate)
    {
        var now = (clock ?? TimeProvider.System).GetUtcNow();
        lock (gate)
            if (!export && last is { } cached && cached.Code == code && cached.Result.Allowed && now < cached.Result.GraceUntil)
                return cached.Result;
        var result = await validate();
        lock (gate) last = result.Allowed ? (code, result) : null;
        return result;
    }
}

/// <summary>
/// A licensed export of one project snapshot to one destination, issued with the verified ticket
/// of its request. It can be redeemed once.
/// </summary>
public sealed class ExportPermit(string ticket, string signature, string machineCode, string nonce, string context)
{
    private int redeemed;

    public static string ComputeFingerprint(TourProject project, string destination) =>
        Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(ProjectStore.Snapshot(project) + "\n" + Path.GetFullPath(destination))));

    public bool TryRedeem(TourProject project, string destination) =>
        ComputeFingerprint(project, destination) == context && Interlocked.Exchange(ref redeemed, 1) == 0;
}
