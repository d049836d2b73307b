/*
 * Obtains and checks signed license tickets for export and for editing. Export checks go through
 * RequestExportAsync, which hands the ExportSession cache a callback that posts the code, machine
 * code and a fresh nonce to the license endpoint. That callback accepts a reply only when
 * LicenseProtocol.Verify passes for this machine and nonce. Editing rights come from a credential
 * kept in the platform secret store under EditingTicketVault; CheckEditingAsync calls
 * ActivateEditingAsync when that read fails, and RefreshEditingInBackgroundAsync does so early
 * through EditSession. FetchRegistrationCodeAsync posts the same kind of request with a
 * registration flag and returns a code only from a verified ticket.
 */
using System.IO;
using System.Net.Http;
using System.Net.Http.Json;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using System.Threading;
using System.Threading.Tasks;
using AppHost;
using GarreZa.Models;

namespace GarreZa.Services;

public static partial class LicenseService
{
    private static readonly string LicenseEndpoint = LicenseProtocol.LicenseEndpoint;
    private static readonly string TicketPublicKeyPem = LicenseProtocol.TicketPublicKeyPem;
    private static readonly PermitCache ExportSession = new(null);
    private static readonly EditingGate EditSession = new(null);
    private static readonly SemaphoreSlim TicketStateGate = new(1, 1);
    /// <summary>
    /// Held by TryReadEditState for its whole read, including the write it may make, so concurrent
    /// checks cannot interleave reads and writes of the vault entry.
    /// </summary>
    private static readonly object EditStateGate = new();

    public static Task<string> GetMachineCodeAsync() =>
        Task.FromResult(PlatformRuntime.GetMachineCode());

    /// <summary>
    /// Without an embedded public key no ticket can be verified, so an empty PEM makes
    /// ValidateRemoteAsync fail at once with authorization_not_embedded.
    /// </summary>
    public static bool IsConfigured => TicketPublicKeyPem.Length > 0;

    /// <summary>
    /// A missing or empty stored code yields DeviceIdentity.Identity instead, so callers'
    /// blank-code checks only trigger when that identity is blank too.
    /// </summary>
    public static string ReadCode() =>
        PlatformRuntime.ReadSecret(PlatformRuntime.AuthorizationCodeKey)
        is { Length: > 0 } value
            ? value
            : DeviceIdentity.Identity;

    /// <summary>
    /// Stores the code with surrounding whitespace removed; the argument must not be null because
    /// Trim is called on it.
    /// </summary>
    public static void SaveCode(string code) =>
        PlatformRuntime.WriteSecret(PlatformRuntime.AuthorizationCodeKey, code.Trim());

    // True iff the entered code authorizes this machine right now and the signed
    // ticket still has grace time left.
    public static async Task<(bool Ok, string Message)> VerifyExportAsync(
        string? authorizationCode = null)
    {
        var (ok, message, permit) = await RequestExportAsync(authorizationCode, null);
        _ = permit;
        return (ok, message);
    }

    /// <summary>
    /// A non-null context is what makes ValidateRemoteAsync build an ExportPermit, and it also
    /// makes the cache's second argument true.
    /// </summary>
    public static Task<(bool Allowed, string Message, ExportPermit? Permit)>
        RequestExportAsync(TourProject project, string destination) =>
        RequestExportAsync((string?)null, ExportPermit.ComputeFingerprint(project, destination));

    /// <summary>
    /// Checks a ticket against the embedded key at the current UTC time, using the same Verify call
    /// that ValidateRemoteAsync applies to live responses.
    /// </summary>
    internal static bool VerifyLicenseCode(
        string ticket,
        string signature,
        string machineCode,
        string nonce) =>
        LicenseProtocol.Verify(ticket, signature, TicketPublicKeyPem, machineCode, nonce,
            DateTimeOffset.UtcNow);

    private static async Task<(bool Allowed, string Message, ExportPermit? Permit)>
        RequestExportAsync(string? code, string? context)
    {
        // An explicit code takes precedence over the stored one; either is trimmed, so the cache
        // key and the request carry the same string.
        var normalizedCode = (code ?? ReadCode()).Trim();
        // The lambda captures the normalized code and context, so a network round trip happens
        // only if the cache invokes it.
        var result = await ExportSession.GetPermitAsync(
            normalizedCode, context is not null, () => ValidateRemoteAsync(normalizedCode, context));
        return (result.Allowed, result.Message, result.Permit);
    }

    private static async Task<PermitResult> ValidateRemoteAsync(
        string normalizedCode, string? context)
    {
        if (!IsConfigured)
            return new(false, GarreZa.Strings.authorization_not_embedded, null, default);

        try
        {
            var machineCode = await GetMachineCodeAsync();
            // The nonce is the hex SHA-256 of 32 random bytes (as hex), the entropy domain and the
            // context, so every request is fresh yet tied to the export fingerprint. A null
            // context adds nothing to the concatenation. Verify later checks the ticket against
            // this exact value.
            var entropy = Convert.ToHexString(SHA256.HashData(
                                  Encoding.UTF8.GetBytes(
                                      Convert.ToHexString(RandomNumberGenerator.GetBytes(32))
                                      + LicenseProtocol.EntropyDomain + context)));
            // Do not follow redirects: requests may only terminate at the configured endpoint.
            using var http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false })
                { Timeout = TimeSpan.FromSeconds(12) };
            // The empty string fills the signature field of the outgoing request.
            using var response = await PostLicenseRequest(
                http, normalizedCode, machineCode, entropy, "");
            var contentLength = response.Content.Headers.ContentLength;
            if (!response.IsSuccessStatusCode)
                return new(false, GarreZa.Strings.license_verify_failed, null, default);
            // A missing Content-Length gives null, which this pattern does not match, so the
            // length check after reading is then the only limit.
            if (contentLength is > 16 * 1024)
                return new(false, GarreZa.Strings.license_response_too_large, null, default);

            var body = await response.Content.ReadAsStringAsync();
            // Length here counts UTF-16 characters of the decoded body, not bytes.
            if (body.Length > 16 * 1024)
                return new(false, GarreZa.Strings.license_response_too_large, null, default);
            using var json = JsonDocument.Parse(body);
            // A missing field throws KeyNotFoundException and a non-string one
            // InvalidOperationException; the catch below reports both as offline.
            var ticket = json.RootElement.GetProperty("ticket").GetString();
            var signature = json.RootElement.GetProperty("signature").GetString();
            // Binding to machineCode and this request's entropy means a ticket issued for another
            // device or an earlier request fails here.
            if (!LicenseProtocol.Verify(ticket, signature, TicketPublicKeyPem, machineCode,
                                        entropy, DateTimeOffset.UtcNow))
                return new(false, GarreZa.Strings.license_rejected, null, default);

            // Only export requests get a permit; it keeps the raw ticket, signature, machine code,
            // nonce and context.
            var permit = context is null
                ? null
                : new ExportPermit(json.RootElement.GetProperty("ticket").GetString()!,
                    json.RootElement.GetProperty("signature").GetString()!,
                    machineCode, entropy, context);
            // The ticket is base64-encoded JSON whose graceUntil and editGraceUntil fields are
            // Unix seconds.
            using var t = JsonDocument.Parse(
                Convert.FromBase64String(json.RootElement.GetProperty("ticket").GetString()!));
            var graceUntil = DateTimeOffset.FromUnixTimeSeconds(
                t.RootElement.GetProperty("graceUntil").GetInt64());
            // Three editing outcomes: field absent allows export only, explicit null reports
            // editing missing, a past value rejects the whole request.
            if (!t.RootElement.TryGetProperty("editGraceUntil", out var editEl))
                return new(true, GarreZa.Strings.license_export_only, permit, graceUntil);
            if (editEl.ValueKind == JsonValueKind.Null)
                return new(true, GarreZa.Strings.license_editing_missing, permit, graceUntil);
            var editGrace = DateTimeOffset.FromUnixTimeSeconds(editEl.GetInt64());
            if (editGrace <= DateTimeOffset.UtcNow)
                return new(false, GarreZa.Strings.authorization_expired, null, default);
            // The effective window never extends past the editing grace.
            if (editGrace < graceUntil) graceUntil = editGrace;
            // The shown end is one second before editGraceUntil, converted to UTC+8 and labelled
            // CST; for example an editGraceUntil of exactly midnight UTC displays as 07:59 on that
            // same day.
            var until = DateTimeOffset.FromUnixTimeSeconds(editEl.GetInt64()).AddSeconds(-1);
            var localUntil = until.ToOffset(TimeSpan.FromHours(8));
            return new(true,
                $"{GarreZa.Strings.license_verify_ok} {localUntil:yyyy-MM-dd HH:mm} CST",
                permit, graceUntil);
        }
        catch (Exception ex) when (ex is HttpRequestException or TaskCanceledException or JsonException or
            InvalidOperationException or KeyNotFoundException or IOException or
            FormatException or ArgumentOutOfRangeException)
        {
            // Network errors, timeouts, malformed JSON, missing fields, bad base64 and
            // out-of-range timestamps all report offline rather than rejected.
            return new(false, GarreZa.Strings.license_offline, null, default);
        }
    }

    /// <summary>
    /// Codes starting with AttestedCodePrefix send a camel-case DeviceIdentity.Attest payload to
    /// the endpoint with LicensePath replaced by AttestationPath; any other code sends a
    /// RequestEnvelope to LicenseEndpoint unchanged. When addFlag is set, the serialized JSON is
    /// re-parsed and RegistrationCodeFlag is set to true on its root, which needs the payload to be
    /// a JSON object.
    /// </summary>
    private static async Task<HttpResponseMessage> PostLicenseRequest(
        HttpClient client,
        string code,
        string machineCode,
        string nonce,
        string signature,
        bool addFlag = false)
    {
        var attested = code.StartsWith(LicenseProtocol.AttestedCodePrefix, StringComparison.Ordinal);
        var payload = attested
            ? JsonSerializer.Serialize(DeviceIdentity.Attest(machineCode, nonce, signature),
                new JsonSerializerOptions { PropertyNamingPolicy = JsonNamingPolicy.CamelCase })
            : JsonSerializer.Serialize(new RequestEnvelope<string, string, string, string, string>(
                LicenseProtocol.RequestKind, code, machineCode, nonce, signature));
        if (addFlag)
        {
            var node = JsonNode.Parse(payload)!;
            node[LicenseProtocol.RegistrationCodeFlag] = true;
            payload = node.ToJsonString();
        }
        using var content = new StringContent(payload, Encoding.UTF8, LicenseProtocol.MediaType);
        return await client.PostAsync(
            attested
                ? LicenseEndpoint.Replace(LicenseProtocol.LicensePath,
                    LicenseProtocol.AttestationPath, StringComparison.Ordinal)
                : LicenseEndpoint,
            content);
    }

    internal static async Task<string?> FetchRegistrationCodeAsync()
    {
        try
        {
            // Upper-cased here, unlike the export path, and passed in that form to
            // TryRegistrationCode; an empty result returns null without any request.
            var code = ReadCode().Trim().ToUpperInvariant();
            if (string.IsNullOrEmpty(code))
                return null;

            var machineCode = await GetMachineCodeAsync();
            // Plain hex of 32 random bytes, without the hashing and context used by the export
            // nonce.
            var nonce = Convert.ToHexString(RandomNumberGenerator.GetBytes(32));
            using var http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false })
                { Timeout = TimeSpan.FromSeconds(12) };
            // Caps how much response body HttpClient will buffer at 16 KiB.
            http.MaxResponseContentBufferSize = 16 * 1024;
            using var response = await PostLicenseRequest(
                http, code, machineCode, nonce, "", addFlag: true);
            if (!response.IsSuccessStatusCode
                || response.Content.Headers.ContentLength is > 16 * 1024)
                return null;

            using var body = await response.Content.ReadAsStreamAsync();
            var readBuffer = new byte[4096];
            using var responseBody = new MemoryStream();
            // Copies in 4 KiB chunks and gives up once the total would pass 16 KiB; after four
            // full reads (16384 bytes), any further non-empty read returns null.
            while (true)
            {
                var read = await body.ReadAsync(readBuffer);
                if (read == 0)
                    break;
                if (responseBody.Length + read > 16 * 1024)
                    return null;
                responseBody.Write(readBuffer, 0, read);
            }
            using var json = JsonDocument.Parse(responseBody.ToArray());
            var ticket = json.RootElement.GetProperty("ticket").GetString();
            var signature = json.RootElement.GetProperty("signature").GetString();
            // A registration code is returned only when the ticket verifies for this machine,
            // nonce and code at the current time.
            return LicenseProtocol.TryRegistrationCode(ticket, signature,
                       TicketPublicKeyPem, machineCode, nonce, code,
                       DateTimeOffset.UtcNow, out var registration)
                ? registration
                : null;
        }
        catch (Exception ex) when (ex is HttpRequestException or TaskCanceledException or IOException or
            UnauthorizedAccessException or System.Security.Cryptography.CryptographicException or
            JsonException or FormatException or KeyNotFoundException or
            InvalidOperationException or ArgumentException)
        {
            return null;
        }
    }

    // ---------------------- editing gate ----------------------------------

    private sealed record CachedLicense(LicenseCredential Credential, DateTimeOffset LastSeen)
    {
        /// <summary>
        /// Parameterless constructor for JsonSerializer: it starts from an empty credential and
        /// default LastSeen, and the serializer then sets both from the stored properties.
        /// </summary>
        [JsonConstructor]
        public CachedLicense() : this(new LicenseCredential(), default)
        {
        }
    }

    /// <summary>
    /// Yields null when no code is available or the stored state fails TryReadEditState; it never
    /// contacts the server.
    /// </summary>
    public static async Task<DateTimeOffset?> GetEditingExpiryAsync()
    {
        var code = ReadCode();
        if (string.IsNullOrWhiteSpace(code))
            return null;
        var machineCode = await GetMachineCodeAsync();
        return TryReadEditState(code, machineCode, out var graceUntil)
            ? graceUntil
            : null;
    }

    // True iff the persisted credential still carries a valid grace and is bound to
    // THIS machine and the entered code — the app is entitled to save edits right now.
    public static async Task<(bool Ok, string Message)> CheckEditingAsync()
    {
        var code = ReadCode();
        if (string.IsNullOrWhiteSpace(code))
            return (false, GarreZa.Strings.license_enter_code);
        var machineCode = await GetMachineCodeAsync();
        // Activation runs only when the stored state fails; the state is read again afterwards, so
        // success is reported only if the vault now holds a valid credential.
        if (!TryReadEditState(code, machineCode, out _))
        {
            var activation = await ActivateEditingAsync(code);
            if (!activation.Ok)
                return activation;
        }
        return TryReadEditState(code, machineCode, out var graceUntil)
            ? (true, GarreZa.Strings.license_edit_until +
                     graceUntil.ToLocalTime().ToString("yyyy-MM-dd HH:mm"))
            : (false, GarreZa.Strings.license_edit_refresh_needed);
    }

    /// <summary>
    /// Reads the vault entry under EditStateGate, refuses raw text over 32 KiB, and delegates
    /// signature, machine and code binding plus expiry to Credential.TryGetExpiry. Storage, crypto
    /// and JSON failures return false instead of throwing.
    /// </summary>
    private static bool TryReadEditState(string code, string machineCode,
                                         out DateTimeOffset graceUntil)
    {
        graceUntil = default;
        lock (EditStateGate)
            try
            {
                var raw = PlatformRuntime.ReadSecret(LicenseProtocol.EditingTicketVault);
                if (string.IsNullOrEmpty(raw) || raw.Length > 32 * 1024)
                    return false;
                var state = JsonSerializer.Deserialize<CachedLicense>(raw);
                var now = DateTimeOffset.UtcNow;
                // A LastSeen more than 60 seconds ahead of now fails, so turning the clock back
                // after a save is rejected: LastSeen 12:00:00 with now 11:58:30 gives now+60s at
                // 11:59:30, earlier than LastSeen.
                if (state?.Credential is null
                    || now.AddSeconds(60) < state.LastSeen
                    || !state.Credential.TryGetExpiry(
                        TicketPublicKeyPem, machineCode, code, now, out graceUntil))
                    return false;
                // Keep the envelope fresh for status surfaces, but do not issue a disk
                // write on every edit.
                if (now > state.LastSeen.AddMinutes(1))
                    WriteEditState(state with { LastSeen = now });
                return true;
            }
            catch (Exception ex) when (ex is IOException or UnauthorizedAccessException or
                System.Security.Cryptography.CryptographicException or JsonException)
            {
                return false;
            }
    }

    /// <summary>
    /// TryReadEditState calls this while holding EditStateGate, replacing the whole vault entry
    /// with the serialized record.
    /// </summary>
    private static void WriteEditState(CachedLicense state) =>
        PlatformRuntime.WriteSecret(LicenseProtocol.EditingTicketVault, JsonSerializer.Serialize(state));

    // Opportunistic in-session refresh: once under two hours remain, re-activate
    // editing in the background.
    public static async Task RefreshEditingInBackgroundAsync()
    {
        // Storage and cryptography failures end the refresh silently; other exception types still
        // reach the caller.
        try
        {
            var code = ReadCode();
            if (string.IsNullOrWhiteSpace(code))
                return;
            var machineCode = await GetMachineCodeAsync();
            // Returns early only while more than two hours remain; a missing or invalid state goes
            // on to refresh.
            if (TryReadEditState(code, machineCode, out var graceUntil)
                && graceUntil > DateTimeOffset.UtcNow.AddHours(2))
                return;
            // EditSession decides whether the activation callback actually runs for this code.
            await EditSession.TryRefreshInBackgroundAsync(
                code, async () => await ActivateEditingAsync(code));
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException or
            System.Security.Cryptography.CryptographicException)
        {
        }
    }
}
