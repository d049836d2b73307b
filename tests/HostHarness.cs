/*
 * Runs the host's RpcServer and EditorSession over two in-process anonymous pipes and plays the
 * other end of the conversation for tests. The constructor starts the host's run loop and a
 * background reader, and StartAsync then lays out the resources root and, by default, sends
 * initialize. RequestAsync registers a pending completion under a fresh id before writing the
 * request. The reader routes each incoming message by whether it has the method-keyed and id-keyed
 * properties: host calls are answered from Secrets, notifications are queued, and replies complete
 * pending requests. DisposeAsync closes the harness's write side first, then waits for the run
 * task before disposing the session and server.
 */
using System.Collections.Concurrent;
using System.IO.Pipes;
using System.Text.Json;
using App.Resources;
using Dorralor.Host;
using GarreZa.Models;
using GarreZa.Services;
using SkiaSharp;

// PlatformRuntime is process-wide, as in the program, so sessions under test run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Dorralor.Tests;

/// <summary>
/// Joins RpcServer and EditorSession as Program does and plays the desktop shell's side of the
/// framed JSON-RPC: it lays out the resources root from stubs/resources as the shell does, sends
/// requests, answers the host's platform calls from an in-memory secret store and collects
/// replies and notifications.
/// </summary>
internal sealed class HostHarness : IAsyncDisposable
{
    private readonly AnonymousPipeServerStream toHost = new(PipeDirection.Out);
    private readonly AnonymousPipeServerStream fromHost = new(PipeDirection.In);
    private readonly Stream hostInput, hostOutput;
    private readonly RpcServer rpc;
    private readonly EditorSession session;
    private readonly Task run, reader;
    /// <summary>
    /// Pending requests keyed by their generated id; the reader removes an entry when its reply
    /// arrives, so a reply with an unknown or repeated id is dropped.
    /// </summary>
    private readonly ConcurrentDictionary<string, TaskCompletionSource<JsonElement>> replies = new();
    private readonly Framing framing;
    /// <summary>
    /// Incremented atomically, so ids run t1, t2, t3 within one harness.
    /// </summary>
    private int nextId;

    public string Root { get; } = Directory.CreateTempSubdirectory("dorralor-test-").FullName;
    public string Resources => Path.Combine(Root, "resources");
    public string Data => Path.Combine(Root, "data");
    public ConcurrentDictionary<string, string?> Secrets { get; } = new();
    public ConcurrentQueue<(string Method, JsonElement Params)> Notifications { get; } = new();

    private HostHarness()
    {
        // Each server stream's client end goes to the host, so the harness writes into toHost and
        // reads from fromHost, both through one Framing.
        hostInput = new AnonymousPipeClientStream(PipeDirection.In, toHost.ClientSafePipeHandle);
        hostOutput = new AnonymousPipeClientStream(PipeDirection.Out, fromHost.ClientSafePipeHandle);
        framing = new Framing(fromHost, toHost);
        rpc = new RpcServer(hostInput, hostOutput);
        session = new EditorSession(rpc);
        run = rpc.RunAsync(session.InvokeAsync);
        reader = Task.Run(ReadLoopAsync);
    }

    public static async Task<HostHarness> StartAsync(bool initialize = true)
    {
        var host = new HostHarness();
        // The layout runs before initialize is sent; Resources is created even when no source
        // folder exists.
        ResourcesLayout.Apply(Path.Combine(AppContext.BaseDirectory, "resources"), host.Resources);
        Directory.CreateDirectory(host.Resources);
        // Passing false lets a test send InitializeAsync itself, for example with another machine
        // code.
        if (initialize) await host.InitializeAsync(MachineCode());
        return host;
    }

    /// <summary>Sends initialize with this harness's resources and data roots.</summary>
    public Task<JsonElement> InitializeAsync(string machineCode) => CallAsync(ResourceStrings.LoadString409(), new Dictionary<string, object?>
    {
        [ResourceStrings.LoadString403()] = Resources,
        [ResourceStrings.LoadString404()] = Data,
        [ResourceStrings.LoadString405()] = machineCode
    });

    /// <summary>Saves the project to the file and opens it in the session.</summary>
    public Task<JsonElement> OpenAsync(TourProject project, string file)
    {
        ProjectStore.Save(project, file);
        return CallAsync(ResourceStrings.LoadString421(), new Dictionary<string, object?> { [ResourceStrings.LoadString362()] = file });
    }

    /// <summary>A plain JPEG of one colour, made at run time.</summary>
    public static string Jpeg(string path, int width, int height, SKColor color)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        using var bitmap = new SKBitmap(width, height);
        bitmap.Erase(color);
        using var data = bitmap.Encode(SKEncodedImageFormat.Jpeg, 90);
        File.WriteAllBytes(path, data.ToArray());
        return path;
    }

    /// <summary>A machine code of the form that initialize checks, generated from the host's own pattern.</summary>
    public static string MachineCode() => new Fare.Xeger(ResourceStrings.LoadString406()).Generate();

    /// <summary>Sends a request and returns its result; an error reply throws with the host's message.</summary>
    public async Task<JsonElement> CallAsync(string method, object? args = null)
    {
        var reply = await RequestAsync(method, args);
        // A reply with the error-keyed property throws even if it also holds a result; a JSON null
        // message becomes an empty string.
        if (reply.TryGetProperty(ResourceStrings.LoadString453(), out var error))
            throw new HostError(error.GetProperty(ResourceStrings.LoadString454()).GetString() ?? "");
        return reply.GetProperty(ResourceStrings.LoadString455());
    }

    public async Task<JsonElement> RequestAsync(string method, object? args)
    {
        var id = "t" + Interlocked.Increment(ref nextId);
        // Continuations run asynchronously, so TrySetResult in the read loop doesn't run the
        // awaiting test on the reader task and stall further reads.
        var completion = new TaskCompletionSource<JsonElement>(TaskCreationOptions.RunContinuationsAsynchronously);
        // Registered before writing, so a reply that arrives at once still finds its completion.
        replies[id] = completion;
        await WriteAsync(new Dictionary<string, object?>
        {
            [ResourceStrings.LoadString102()] = id,
            [ResourceStrings.LoadString452()] = method,
            [ResourceStrings.LoadString458()] = args ?? new { }
        });
        // With no reply after three minutes this throws TimeoutException, and the entry stays in
        // replies.
        return await completion.Task.WaitAsync(TimeSpan.FromMinutes(3));
    }

    private Task WriteAsync(object message) => framing.WriteAsync(JsonSerializer.SerializeToUtf8Bytes(message, RpcServer.Json));

    private async Task ReadLoopAsync()
    {
        // Reads until ReadAsync yields null.
        while (await framing.ReadAsync() is { } body)
        {
            // Any element kept past this iteration is cloned, because the document is disposed at
            // the end of each pass.
            using var document = JsonDocument.Parse(body);
            var message = document.RootElement;
            var hasId = message.TryGetProperty(ResourceStrings.LoadString102(), out var id);
            if (message.TryGetProperty(ResourceStrings.LoadString452(), out var method))
            {
                // The answer is not awaited, so platform calls are answered concurrently while the
                // loop keeps reading, and an exception in one is not observed.
                if (hasId) _ = AnswerPlatformAsync(id.GetString()!, method.GetString()!, message.GetProperty(ResourceStrings.LoadString458()).Clone());
                else Notifications.Enqueue((method.GetString()!, message.GetProperty(ResourceStrings.LoadString458()).Clone()));
            }
            else if (hasId && replies.TryRemove(id.GetString()!, out var completion))
                completion.TrySetResult(message.Clone());
        }
    }

    private async Task AnswerPlatformAsync(string id, string method, JsonElement args)
    {
        var key = args.GetProperty("key").GetString()!;
        object? result = null;
        // For this one method the reply holds the stored value for the key, or null when absent;
        // any other method stores the "language" property under the key and replies with a null
        // result.
        if (method == ResourceStrings.LoadString448() + ResourceStrings.LoadString292())
            result = Secrets.TryGetValue(key, out var value) ? value : null;
        else
            Secrets[key] = args.GetProperty("language").GetString();
        await WriteAsync(new Dictionary<string, object?>
        {
            [ResourceStrings.LoadString102()] = id,
            [ResourceStrings.LoadString455()] = result
        });
    }

    public async ValueTask DisposeAsync()
    {
        toHost.Dispose();
        // toHost was closed first, so the host's input ends; the run task gets up to 30 seconds
        // before the session and server are disposed.
        await run.WaitAsync(TimeSpan.FromSeconds(30));
        await session.DisposeAsync();
        await rpc.DisposeAsync();
        fromHost.Dispose();
        // An IOException during deletion is swallowed, leaving the temporary root behind.
        try { Directory.Delete(Root, true); } catch (IOException) { }
    }
}

/// <summary>
/// Carries only the message text from the host's error reply.
/// </summary>
internal sealed class HostError(string message) : Exception(message);
