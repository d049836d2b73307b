/*
 * Gets an editing ticket from the licence service and keeps it only if it checks out. While
 * holding TicketStateGate, it posts the trimmed code, the machine code and a fresh random nonce,
 * then limits the size of the JSON reply and parses it. It checks the reply first with
 * LicenseProtocol.Verify and then with LicenseCredential.TryGetExpiry, and writes the cached
 * credential under EditStateGate only after both pass. The listed network, parse and I/O
 * exceptions become a (false, message) result; any other exception still propagates.
 */
using System.Net.Http;
using System.Security.Cryptography;
using System.Text.Json;

namespace GarreZa.Services;

public static partial class LicenseService
{
    /// <summary>
    /// Asks the licence service for an editing ticket for the code and keeps it when it verifies
    /// against this machine and code. Without an embedded public key it refuses before any request.
    /// </summary>
    public static async Task<(bool Ok, string Message)> ActivateEditingAsync(string code)
    {
        if (!IsConfigured)
            return (false, GarreZa.Strings.authorization_not_embedded);
        await TicketStateGate.WaitAsync();
        try
        {
            var normalizedCode = code.Trim();
            var machineCode = await GetMachineCodeAsync();
            // The same 32-byte nonce goes into both the request and Verify, which ties the reply
            // check to this one call.
            var nonce = Convert.ToHexString(RandomNumberGenerator.GetBytes(32));
            using var http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false })
                { Timeout = TimeSpan.FromSeconds(12) };
            using var response = await PostLicenseRequest(http, normalizedCode, machineCode, nonce, "");
            if (!response.IsSuccessStatusCode)
                return (false, GarreZa.Strings.license_verify_failed);
            var body = await response.Content.ReadAsStringAsync();
            // 16 * 1024 is 16384 characters; a longer body is refused before it is parsed.
            if (body.Length > 16 * 1024)
                return (false, GarreZa.Strings.license_response_too_large);
            using var json = JsonDocument.Parse(body);
            var credential = new LicenseCredential
            {
                Ticket = json.RootElement.GetProperty("ticket").GetString()!,
                Signature = json.RootElement.GetProperty("signature").GetString()!
            };
            var now = DateTimeOffset.UtcNow;
            if (!LicenseProtocol.Verify(credential.Ticket, credential.Signature, TicketPublicKeyPem, machineCode, nonce, now))
                return (false, GarreZa.Strings.license_rejected);
            // Passing Verify is not enough: the ticket must also name this machine and code and
            // carry an editing grace still in the future, or nothing is written.
            if (!credential.TryGetExpiry(TicketPublicKeyPem, machineCode, normalizedCode, now, out var graceUntil))
                return (false, GarreZa.Strings.license_editing_missing);
            lock (EditStateGate)
                WriteEditState(new CachedLicense(credential, now));
            // graceUntil comes from the ticket as UTC and is shown converted to local time.
            return (true, GarreZa.Strings.license_edit_until + graceUntil.ToLocalTime().ToString("yyyy-MM-dd HH:mm"));
        }
        catch (Exception ex) when (ex is HttpRequestException or TaskCanceledException or JsonException or
            InvalidOperationException or KeyNotFoundException or IOException or FormatException)
        {
            return (false, GarreZa.Strings.license_offline);
        }
        finally
        {
            // Released in finally, so a failed, refused or thrown attempt still lets the next
            // activation through.
            TicketStateGate.Release();
        }
    }
}
