/*
 * Reads header-framed JSON messages from an input stream, passes requests to a supplied invoke
 * callback, and writes replies, notifications and its own outbound calls to an output stream.
 * Messages without a method are replies: they complete the PlatformAsync call waiting on the same
 * id. Requests run as handler tasks chained in arrival order. When a payload root is configured,
 * large outgoing bodies are written to files and replaced by a path, hash and size reference, and
 * Resolve turns such references in incoming params back into JSON. Closing cancels reads, drops
 * further writes and cancels pending calls.
 */
using System.Collections.Concurrent;
using System.Runtime.ExceptionServices;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using App.Resources;

namespace Dorralor.Host;

/// <summary>
/// Owns both streams for its lifetime; the single RunAsync loop reads, while any thread may write
/// through WriteAsync.
/// </summary>
public sealed class RpcServer(Stream input, Stream output) : IAsyncDisposable
{
    /// <summary>
    /// Shared serializer settings, with case-insensitive property matching and enums as strings,
    /// used for every outgoing message.
    /// </summary>
    public static readonly JsonSerializerOptions Json = new() { PropertyNameCaseInsensitive = true, Converters = { new JsonStringEnumConverter() } };
    Stream input = input, output = output;
    /// <summary>
    /// Lets only one frame be written at a time, so the header and body of concurrent writes never
    /// interleave.
    /// </summary>
    readonly SemaphoreSlim writeLock = new(1, 1);
    /// <summary>
    /// Outbound calls awaiting a reply, keyed by their generated id string.
    /// </summary>
    readonly ConcurrentDictionary<string, TaskCompletionSource<JsonElement>> pending = new();
    /// <summary>
    /// Request handler tasks, touched only by the read loop.
    /// </summary>
    readonly List<Task> handlers = [];
    readonly CancellationTokenSource closed = new();
    /// <summary>
    /// Incremented atomically so each outbound call gets a distinct id.
    /// </summary>
    int nextId;
    /// <summary>
    /// Null until ConfigurePayloadRoot runs; while null, large bodies stay inline and file
    /// references in requests are rejected.
    /// </summary>
    string? payloadRoot;
    public bool Closed => closed.IsCancellationRequested;
    public CancellationToken ClosedToken => closed.Token;
    public void ConfigurePayloadRoot(string dataRoot)
    {
        payloadRoot = Path.Combine(Path.GetFullPath(dataRoot), ResourceStrings.LoadString267());
        Directory.CreateDirectory(payloadRoot);
        // A payload root that is a reparse point, such as a symlink or junction, is rejected.
        if ((File.GetAttributes(payloadRoot) & FileAttributes.ReparsePoint) != 0) throw new IOException(ResourceStrings.LoadString268());
    }
    /// <summary>
    /// Params that are an object holding the reference property are replaced by the JSON read from
    /// the referenced file; any other value is returned unchanged.
    /// </summary>
    JsonElement Resolve(JsonElement value)
    {
        if (value.ValueKind != JsonValueKind.Object || !value.TryGetProperty(ResourceStrings.LoadString269(), out var path)) return value;
        if (payloadRoot == null) throw new InvalidDataException(ResourceStrings.LoadString270());
        var full = Path.GetFullPath(path.GetString()!);
        // The file must sit directly in the payload root, since its parent directory must equal
        // the root exactly. The comparison ignores case only on Windows, and the file itself must
        // not be a reparse point.
        if (!string.Equals(Path.GetDirectoryName(full), payloadRoot, OperatingSystem.IsWindows() ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal) || (File.GetAttributes(full) & FileAttributes.ReparsePoint) != 0) throw new InvalidDataException(ResourceStrings.LoadString271());
        var size = value.GetProperty(ResourceStrings.LoadString272()).GetInt64();
        // The declared size must be 1 byte to 256 MiB and equal the file length. It is checked
        // before reading, so an oversized file is never loaded.
        if (size is < 1 or > 268435456 || new FileInfo(full).Length != size) throw new InvalidDataException(ResourceStrings.LoadString273());
        var bytes = File.ReadAllBytes(full);
        var hash = Convert.ToHexString(SHA256.HashData(bytes));
        // The SHA-256 of the bytes must match the declared hex digest, in either letter case.
        if (!string.Equals(hash, value.GetProperty(ResourceStrings.LoadString274()).GetString(), StringComparison.OrdinalIgnoreCase)) throw new InvalidDataException(ResourceStrings.LoadString275());
        using var document = JsonDocument.Parse(bytes);
        // The clone stays valid after the document is disposed. The file is deleted only after
        // parsing succeeds.
        var cloned = document.RootElement.Clone();
        File.Delete(full);
        return cloned;
    }
    public async Task RunAsync(Func<string, JsonElement, Task<object?>> invoke)
    {
        Exception? fatal = null;
        // Tail of the ordered request chain; each new ordered handler waits on it.
        Task queued = Task.CompletedTask;
        try
        {
            while (!Closed)
            {
                var payload = await ReadPayloadAsync();
                if (payload == null) break;
                using var message = JsonDocument.Parse(payload);
                var document = message.RootElement.Clone();
                if (!document.TryGetProperty(ResourceStrings.LoadString452(), out var method))
                {
                    // A reply whose id is unknown or already removed is ignored.
                    if (document.TryGetProperty(ResourceStrings.LoadString102(), out var id) && pending.TryRemove(id.ToString(), out var completion))
                    {
                        // Error replies fault the waiting call with an IOException carrying the
                        // reply's message; other replies deliver a clone of the result.
                        if (document.TryGetProperty(ResourceStrings.LoadString453(), out var error)) completion.TrySetException(new IOException(error.GetProperty(ResourceStrings.LoadString454()).GetString()));
                        else completion.TrySetResult(document.GetProperty(ResourceStrings.LoadString455()).Clone());
                    }
                    continue;
                }
                handlers.RemoveAll(x => x.IsCompleted);
                // More than 64 unfinished handlers aborts the loop. InvalidDataException is not
                // one of the quietly caught kinds, so it is kept and rethrown after draining.
                if (handlers.Count >= 64) throw new InvalidDataException(ResourceStrings.LoadString456());
                // Each request waits on the previously queued handler, so requests run one after
                // another in arrival order; the one method compared here skips the queue, starts at
                // once and is not waited on by the requests after it.
                var dependency = method.GetString() == ResourceStrings.LoadString408() ? Task.CompletedTask : queued;
                handlers.Add(Task.Run(async () =>
                {
                    // Suppressing exceptions means a failed or cancelled predecessor does not stop
                    // this handler from running.
                    await dependency.ConfigureAwait(ConfigureAwaitOptions.SuppressThrowing);
                    var hasId = document.TryGetProperty(ResourceStrings.LoadString102(), out var id);
                    try
                    {
                        // Missing params become an empty object. Resolve runs inside the try, so a
                        // bad file reference becomes an error reply, not a loop failure.
                        var args = document.TryGetProperty(ResourceStrings.LoadString458(), out var passed) ? Resolve(passed) : JsonSerializer.SerializeToElement(new { });
                        var result = await invoke(method.GetString()!, args);
                        // Requests without an id are notifications: they run but are never
                        // answered.
                        if (hasId) await WriteAsync(new { jsonrpc = ResourceStrings.LoadString276(), id, result });
                    }
                    catch (Exception error)
                    {
                        Console.Error.WriteLine(method.GetString() + ResourceStrings.LoadString464() + error.GetType().Name);
                        // A MissingMethodException from invoke is answered with -32601; any other
                        // exception gets -32000. Both carry the exception message.
                        if (hasId) await WriteAsync(new { jsonrpc = ResourceStrings.LoadString276(), id, error = new { code = error is MissingMethodException ? -32601 : -32000, message = error.Message } });
                    }
                }));
                // handlers[^1] is the task just added, which becomes the new tail.
                if (method.GetString() != ResourceStrings.LoadString408()) queued = handlers[^1];
            }
        }
        catch (Exception error) when (error is IOException or JsonException or OperationCanceledException)
        {
            // Read, parse and cancellation failures, including a stream that ends mid-body, end
            // the loop after logging only the exception type name.
            Console.Error.WriteLine(ResourceStrings.LoadString457() + error.GetType().Name);
        }
        catch (Exception error)
        {
            fatal = error;
        }
        // Cancelling first makes WriteAsync drop further output and fails every outstanding
        // platform call before handlers are drained. DisposeAsync may already have cancelled and
        // disposed the source while the loop was reading.
        if (!Closed) closed.Cancel();
        // Callers waiting in PlatformAsync are cancelled instead of waiting out their 90-second
        // timeout.
        foreach (var completion in pending.Values) completion.TrySetCanceled();
        try
        {
            // Waits up to 5 seconds for handlers. A timeout or a handler fault is suppressed, so a
            // stuck handler cannot hold up shutdown.
            await Task.WhenAll(handlers).WaitAsync(TimeSpan.FromSeconds(5)).ConfigureAwait(ConfigureAwaitOptions.SuppressThrowing);
        }
        finally
        {
            // Rethrows the kept failure with its original stack trace once draining is finished.
            if (fatal != null) ExceptionDispatchInfo.Capture(fatal).Throw();
        }
    }
    public Task<JsonElement> PlatformAsync(string method, object? args)
    {
        var id = ResourceStrings.LoadString447() + Interlocked.Increment(ref nextId);
        var completion = new TaskCompletionSource<JsonElement>(TaskCreationOptions.RunContinuationsAsynchronously);
        // Registered before the request is written, so a fast reply still finds its entry.
        pending[id] = completion;
        return Wait();
        async Task<JsonElement> Wait()
        {
            try
            {
                await WriteAsync(new { jsonrpc = ResourceStrings.LoadString276(), id, method = ResourceStrings.LoadString448() + method, @params = args });
                // Fails after 90 seconds without a reply, or when the server closes. The finally
                // removes the entry in every outcome.
                return await completion.Task.WaitAsync(TimeSpan.FromSeconds(90), closed.Token);
            }
            finally { pending.TryRemove(id, out _); }
        }
    }
    /// <summary>
    /// Carries no id, so no reply is tracked.
    /// </summary>
    public Task NotifyAsync(string method, object? value) => WriteAsync(new { jsonrpc = ResourceStrings.LoadString276(), method, @params = value });
    async Task WriteAsync(object? value)
    {
        if (Closed) return;
        var bytes = JsonSerializer.SerializeToUtf8Bytes(value, Json);
        using JsonDocument? document = payloadRoot != null && bytes.Length > 1048576 ? JsonDocument.Parse(bytes) : null;
        if (document != null)
        {
            var source = document.RootElement;
            // Outbound calls carrying the platform prefix stay inline. A reply offloads its result
            // when it has one, otherwise the params field is offloaded.
            if (!source.TryGetProperty(ResourceStrings.LoadString452(), out var method) || !method.GetString()!.StartsWith(ResourceStrings.LoadString448(), StringComparison.Ordinal))
            {
                var offloadedField = source.TryGetProperty(ResourceStrings.LoadString455(), out _) ? ResourceStrings.LoadString455() : ResourceStrings.LoadString458();
                if (source.TryGetProperty(offloadedField, out var offloaded))
                {
                    var content = JsonSerializer.SerializeToUtf8Bytes(offloaded, Json);
                    if (content.Length > 268435456) throw new InvalidDataException(ResourceStrings.LoadString459());
                    // A fresh GUID names each file in the payload root.
                    var path = Path.Combine(payloadRoot!, Guid.NewGuid().ToString(ResourceStrings.LoadString41()) + ResourceStrings.LoadString460());
                    await File.WriteAllBytesAsync(path, content);
                    var replacement = source.EnumerateObject().ToDictionary(x => x.Name, x => (object?)x.Value.Clone());
                    // The field becomes a path, hex SHA-256 and byte-length object, the same shape
                    // Resolve checks.
                    replacement[offloadedField] = new Dictionary<string, object?> { [ResourceStrings.LoadString269()] = path, [ResourceStrings.LoadString274()] = Convert.ToHexString(SHA256.HashData(content)), [ResourceStrings.LoadString272()] = content.Length };
                    bytes = JsonSerializer.SerializeToUtf8Bytes(replacement, Json);
                }
            }
        }
        var header = Encoding.ASCII.GetBytes($"{ResourceStrings.LoadString461()}{bytes.Length}{ResourceStrings.LoadString462()}");
        await writeLock.WaitAsync();
        try
        {
            await output.WriteAsync(header);
            await output.WriteAsync(bytes);
            await output.FlushAsync();
        }
        finally { writeLock.Release(); }
    }
    /// <summary>
    /// Reads one byte at a time until a blank line ends the header, so no body bytes are consumed
    /// early. Returns null at a clean end of input.
    /// </summary>
    async Task<byte[]?> ReadPayloadAsync()
    {
        var headerBytes = new List<byte>();
        var one = new byte[1];
        while (true)
        {
            if (await input.ReadAsync(one, closed.Token) == 0) return null;
            headerBytes.Add(one[0]);
            if (headerBytes.Count > 4096)
                throw new InvalidDataException(ResourceStrings.LoadString449());
            if (headerBytes.Count >= 4 && headerBytes[^4] == '\r' && headerBytes[^3] == '\n' && headerBytes[^2] == '\r' && headerBytes[^1] == '\n') break;
        }
        var line = Encoding.ASCII.GetString([.. headerBytes]).Split(ResourceStrings.LoadString450()).FirstOrDefault(x => x.StartsWith(ResourceStrings.LoadString446(), StringComparison.OrdinalIgnoreCase));
        // The length line is found by a case-insensitive prefix, and the number is parsed after
        // its first 15 characters. The body size must be 2 bytes to 64 MiB.
        if (line == null || !int.TryParse(line.Substring(15).Trim(), out var size) || size < 2 || size > 67108864) throw new InvalidDataException(ResourceStrings.LoadString451());
        var payload = new byte[size];
        await input.ReadExactlyAsync(payload, closed.Token);
        return payload;
    }
    /// <summary>
    /// Cancelling wakes a read blocked in ReadPayloadAsync and makes WriteAsync drop output. The
    /// streams themselves are not disposed here.
    /// </summary>
    public async ValueTask DisposeAsync()
    {
        closed.Cancel();
        closed.Dispose();
        await ValueTask.CompletedTask;
    }
}
