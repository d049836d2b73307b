/*
 * Keeps one RSA key per device in platform secret storage, names the device by the SHA-256 hash of
 * that key's public half, and signs attestation records with it. Identity and Attest both take the
 * shared lock, load the key or create and store one, use it and dispose it, so whichever is called
 * first creates the key. An attestation signs only its Canonical string, which leaves out
 * PublicKey and Proof.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Serialization;
using GarreZa.Services;

namespace AppHost;

internal sealed record DeviceAttestation(
    string Product,
    string Code,
    string Machine,
    string Nonce,
    string Purpose,
    long Timestamp,
    string PublicKey,
    string Proof)
{
    /// <summary>
    /// Parameterless constructor for JSON deserialization: string fields start from
    /// Localized.Strings.Empty() and Timestamp starts at 0 until the serializer fills them.
    /// </summary>
    [JsonConstructor]
    public DeviceAttestation() : this(Localized.Strings.Empty(), Localized.Strings.Empty(), Localized.Strings.Empty(), Localized.Strings.Empty(), Localized.Strings.Empty(), 0, Localized.Strings.Empty(), Localized.Strings.Empty())
    {
    }

    /// <summary>
    /// The field order here (Purpose before Machine, Code after Machine) is the signed byte layout,
    /// so signer and verifier must join in exactly this order. The invariant culture keeps the
    /// timestamp digits independent of locale.
    /// </summary>
    [JsonIgnore]
    public string Canonical => string.Join(Localized.Strings.CanonicalSeparator(), [Product, Purpose, Machine, Code, Nonce, Timestamp.ToString(System.Globalization.CultureInfo.InvariantCulture)]);
}

internal static class DeviceIdentity
{
    /// <summary>
    /// Serializes load-or-create so that two threads cannot each create and store a different key.
    /// </summary>
    private static readonly object Gate = new();

    private static string DevicePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), Localized.Strings.DeviceFolderName(), Localized.Strings.DeviceFileName());

    public static string Identity
    {
        get
        {
            lock (Gate)
            {
                using var key = LoadOrCreateKey(DevicePath);
                return KeyIdentity(key);
            }
        }
    }

    internal static RSA LoadOrCreateKey(string path)
    {
        var key = RSA.Create();
        try
        {
            // The stored form is base64 PKCS#8. The decoded bytes are zeroed once imported.
            if (PlatformRuntime.ReadSecret(Localized.Strings.DeviceKeySecretName()) is { Length: > 0 } stored)
            {
                var bytes = Convert.FromBase64String(stored);
                try { key.ImportPkcs8PrivateKey(bytes, out _); }
                finally { CryptographicOperations.ZeroMemory(bytes); }
                return key;
            }
            // Setting KeySize before the first export makes the export generate a new 2048-bit
            // key.
            key.KeySize = 2048;
            var created = key.ExportPkcs8PrivateKey();
            try { PlatformRuntime.WriteSecret(Localized.Strings.DeviceKeySecretName(), Convert.ToBase64String(created)); }
            finally { CryptographicOperations.ZeroMemory(created); }
            return key;
        }
        catch
        {
            // Disposes the key on any failed import or store. On success the caller owns the key
            // and must dispose it.
            key.Dispose();
            throw;
        }
    }

    private static string KeyIdentity(RSA key) =>
        Localized.Strings.DeviceIdentityPrefix() + Convert.ToHexString(SHA256.HashData(key.ExportSubjectPublicKeyInfo()));

    internal static DeviceAttestation CreateAttestation(RSA key, string machine, string nonce, string purpose, long timestamp)
    {
        var proof = new DeviceAttestation(Localized.Strings.AttestationProduct(), KeyIdentity(key), machine, nonce, purpose, timestamp, key.ExportSubjectPublicKeyInfoPem(), Localized.Strings.Empty());
        // The signature covers the Canonical string of a record whose Proof is still unset. A
        // verifier recomputes Canonical and checks Proof against PublicKey with SHA-256 and PKCS#1
        // v1.5 padding.
        return proof with
        {
            Proof = Convert.ToBase64String(key.SignData(Encoding.UTF8.GetBytes(proof.Canonical), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1))
        };
    }

    public static DeviceAttestation Attest(string machine, string nonce, string purpose)
    {
        lock (Gate)
        {
            using var key = LoadOrCreateKey(DevicePath);
            return CreateAttestation(key, machine, nonce, purpose, DateTimeOffset.UtcNow.ToUnixTimeSeconds());
        }
    }
}
