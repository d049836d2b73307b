/*
 * Checks RpcServer's request queue and shutdown over two anonymous pipes, with a Framing object
 * playing the shell's side. Start wires the server to the client ends and hands back the server
 * ends wrapped in one disposable. Disposing those pipes, or disposing the server, is what ends the
 * run task.
 */
using System.IO.Pipes;
using System.Text.Json;
using App.Resources;
using Dorralor.Host;
using Xunit;

namespace Dorralor.Tests;

public class RpcServerTests
{
    /// <summary>A server on pipes, its run over the given handler, and the shell's side of its framing.</summary>
    private static (RpcServer Rpc, Task Run, Framing Shell, IDisposable Pipes) Start(Func<string, JsonElement, Task<object?>> invoke)
    {
        // The shell writes into toHost and reads from fromHost. The server gets the client end of
        // each pipe, in the opposite direction.
        var toHost = new AnonymousPipeServerStream(PipeDirection.Out);
        var fromHost = new AnonymousPipeServerStream(PipeDirection.In);
        var rpc = new RpcServer(new AnonymousPipeClientStream(PipeDirection.In, toHost.ClientSafePipeHandle),
            new AnonymousPipeClientStream(PipeDirection.Out, fromHost.ClientSafePipeHandle));
        // RunAsync starts reading at once; the returned task completes only when the run ends.
        return (rpc, rpc.RunAsync(invoke), new Framing(fromHost, toHost), new Pipes(toHost, fromHost));
    }

    private sealed class Pipes(params IDisposable[] pipes) : IDisposable
    {
        public void Dispose() { foreach (var pipe in pipes) pipe.Dispose(); }
    }

    /// <summary>
    /// Each request sets its LoadString102 property to its method name, so the reply's copy of that
    /// property tells which request it answers.
    /// </summary>
    private static async Task<string?> ReplyIdAsync(Task<byte[]?> reply) =>
        JsonDocument.Parse((await reply)!).RootElement.GetProperty(ResourceStrings.LoadString102()).GetString();

    [Fact]
    public async Task RequestsRunInArrivalOrderAndTheCancelMethodSkipsTheQueueWithoutOpeningIt()
    {
        var slow = new TaskCompletionSource();
        var (rpc, run, shell, pipes) = Start(async (method, _) =>
        {
            if (method == "slow") await slow.Task;
            return method;
        });
        using var streams = pipes;
        // The three requests are written back to back, with the cancel method between the slow
        // request and the next one.
        foreach (var method in new[] { "slow", ResourceStrings.LoadString408(), "next" })
            await shell.WriteAsync(JsonSerializer.SerializeToUtf8Bytes(new Dictionary<string, object>
            {
                [ResourceStrings.LoadString102()] = method, [ResourceStrings.LoadString452()] = method
            }));

        // The cancel method answers while the slow request runs; the request after it still waits.
        Assert.Equal(ResourceStrings.LoadString408(), await ReplyIdAsync(shell.ReadAsync()));
        // The next reply is read while the slow handler is still blocked.
        var second = shell.ReadAsync();
        // The half-second wait gives a wrongly ordered reply time to arrive before checking it has
        // not.
        await Task.Delay(500);
        Assert.False(second.IsCompleted);
        slow.SetResult();
        Assert.Equal("slow", await ReplyIdAsync(second));
        Assert.Equal("next", await ReplyIdAsync(shell.ReadAsync()));
        // The pipes are disposed explicitly before awaiting run, since closing them is what lets
        // the run end.
        pipes.Dispose();
        await run;
        await rpc.DisposeAsync();
    }

    [Fact]
    public async Task DisposingTheServerWhileItReadsEndsItsRun()
    {
        var (rpc, run, _, pipes) = Start((_, _) => Task.FromResult<object?>(null));
        using var streams = pipes;
        await rpc.DisposeAsync();
        // WaitAsync throws TimeoutException if the run has not ended within 10 seconds.
        await run.WaitAsync(TimeSpan.FromSeconds(10));
    }
}
