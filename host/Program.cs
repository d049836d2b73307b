/*
 * Serves editor requests over standard input and output, then disposes the session and the server.
 */
using Dorralor.Host;

var rpc = new RpcServer(Console.OpenStandardInput(), Console.OpenStandardOutput());
var session = new EditorSession(rpc);
await rpc.RunAsync(session.InvokeAsync);
await session.DisposeAsync();
await rpc.DisposeAsync();
