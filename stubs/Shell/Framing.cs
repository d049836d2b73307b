// Part of the desktop-shell stand-in: the shell's side of the host's message framing, a header
// naming the body's length as RpcServer writes and reads it. The tests frame their messages with it.
using System.Text;
using App.Resources;

internal sealed class Framing(Stream input, Stream output)
{
    private readonly SemaphoreSlim writeLock = new(1, 1);

    public async Task WriteAsync(byte[] body)
    {
        await writeLock.WaitAsync();
        try
        {
            await output.WriteAsync(Encoding.ASCII.GetBytes(ResourceStrings.LoadString461() + body.Length + ResourceStrings.LoadString462()));
            await output.WriteAsync(body);
            await output.FlushAsync();
        }
        finally { writeLock.Release(); }
    }

    /// <summary>The next message's body, or null once the host's output has ended.</summary>
    public async Task<byte[]?> ReadAsync()
    {
        var header = new List<byte>();
        var one = new byte[1];
        while (header.Count < 4 || !(header[^4] == '\r' && header[^3] == '\n' && header[^2] == '\r' && header[^1] == '\n'))
        {
            if (await input.ReadAsync(one) == 0) return null;
            header.Add(one[0]);
        }
        var body = new byte[int.Parse(Encoding.ASCII.GetString([.. header])[ResourceStrings.LoadString461().Length..].Trim())];
        await input.ReadExactlyAsync(body);
        return body;
    }
}
