// Stand-in for the desktop shell (a separate program that is not part of this repository). It
// starts the host, lays out a resources root from stubs/resources, sends initialize, answers the
// host's platform requests from a JSON file in the data folder, then sends one request per line of
// its standard input and prints every reply and notification as one JSON line.
// Usage: dotnet run --project stubs/Shell -- [data folder]
using System.Diagnostics;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using App.Resources;

var data = Path.GetFullPath(args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "dorralor-shell"));
var resources = Path.Combine(data, "resources");
Directory.CreateDirectory(data);
ResourcesLayout.Apply(Path.Combine(AppContext.BaseDirectory, "resources"), resources);

var codeFile = Path.Combine(data, "machine-code.txt");
if (!File.Exists(codeFile)) File.WriteAllText(codeFile, new Fare.Xeger(ResourceStrings.LoadString406()).Generate());
var secretsFile = Path.Combine(data, "secrets.json");
var secrets = File.Exists(secretsFile) ? JsonNode.Parse(File.ReadAllText(secretsFile))!.AsObject() : new JsonObject();

var start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false };
start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Dorralor.dll"));
using var host = Process.Start(start)!;
var toHost = host.StandardInput.BaseStream;
var framing = new Framing(host.StandardOutput.BaseStream, toHost);
var print = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
var pending = new HashSet<string>();
var nextId = 0;

var reader = Task.Run(async () =>
{
    while (await framing.ReadAsync() is { } body)
    {
        var message = JsonNode.Parse(body)!.AsObject();
        var hasId = message.TryGetPropertyValue(ResourceStrings.LoadString102(), out var id);
        var method = message[ResourceStrings.LoadString452()]?.GetValue<string>();
        if (method != null && hasId && method.StartsWith(ResourceStrings.LoadString448(), StringComparison.Ordinal))
        {
            await AnswerPlatformAsync(id!.DeepClone(), method[ResourceStrings.LoadString448().Length..], message[ResourceStrings.LoadString458()]!);
            continue;
        }
        foreach (var field in new[] { ResourceStrings.LoadString455(), ResourceStrings.LoadString458() })
            if (message[field] is JsonObject value && value.ContainsKey(ResourceStrings.LoadString269()))
                message[field] = ResolvePayload(value);
        Console.WriteLine(message.ToJsonString(print));
        if (method == null && hasId) lock (pending) pending.Remove(id!.ToString());
    }
});

await SendAsync(ResourceStrings.LoadString409(), new JsonObject
{
    [ResourceStrings.LoadString403()] = resources,
    [ResourceStrings.LoadString404()] = data,
    [ResourceStrings.LoadString405()] = File.ReadAllText(codeFile)
});
while (Console.ReadLine() is { } line)
{
    if (string.IsNullOrWhiteSpace(line)) continue;
    var request = Expand(JsonNode.Parse(line))!.AsObject();
    await SendAsync(request["method"]!.GetValue<string>(), request["params"]?.DeepClone() ?? new JsonObject());
}
// Every reply is printed before the host's input is closed.
while (!reader.IsCompleted && Pending() > 0) await Task.Delay(50);
toHost.Close();
await reader;
await host.WaitForExitAsync();

int Pending() { lock (pending) return pending.Count; }

async Task SendAsync(string method, JsonNode parameters)
{
    var id = "shell-" + Interlocked.Increment(ref nextId);
    lock (pending) pending.Add(id);
    await WriteAsync(new JsonObject
    {
        [ResourceStrings.LoadString102()] = id,
        [ResourceStrings.LoadString452()] = method,
        [ResourceStrings.LoadString458()] = parameters
    });
}

async Task AnswerPlatformAsync(JsonNode id, string method, JsonNode parameters)
{
    var key = parameters["key"]!.GetValue<string>();
    JsonNode? result = null;
    if (method == ResourceStrings.LoadString292()) result = secrets[key]?.DeepClone();
    else if (method == ResourceStrings.LoadString293())
    {
        secrets[key] = parameters["language"]?.DeepClone();
        File.WriteAllText(secretsFile, secrets.ToJsonString());
    }
    await WriteAsync(new JsonObject { [ResourceStrings.LoadString102()] = id, [ResourceStrings.LoadString455()] = result });
}

Task WriteAsync(JsonObject message) => framing.WriteAsync(Encoding.UTF8.GetBytes(message.ToJsonString()));

// A large result or params arrives as a file in the payload folder, as RpcServer writes it: the
// file is read back when its size and hash match, then deleted.
JsonNode? ResolvePayload(JsonObject reference)
{
    var path = reference[ResourceStrings.LoadString269()]!.GetValue<string>();
    var bytes = File.ReadAllBytes(path);
    if (bytes.Length != reference[ResourceStrings.LoadString272()]!.GetValue<long>() ||
        !Convert.ToHexString(SHA256.HashData(bytes)).Equals(reference[ResourceStrings.LoadString274()]!.GetValue<string>(), StringComparison.OrdinalIgnoreCase))
        throw new InvalidDataException("payload file does not match its reference: " + path);
    File.Delete(path);
    return JsonNode.Parse(bytes);
}

// A string or property name that is exactly "@N" stands for ResourceStrings.LoadStringN().
JsonNode? Expand(JsonNode? node)
{
    switch (node)
    {
        case JsonObject value:
            var expanded = new JsonObject();
            foreach (var (name, item) in value) expanded[Named(name)] = Expand(item?.DeepClone());
            return expanded;
        case JsonArray list:
            return new JsonArray(list.Select(item => Expand(item?.DeepClone())).ToArray());
        case JsonValue text when text.TryGetValue<string>(out var s):
            return JsonValue.Create(Named(s));
        default:
            return node;
    }
}

static string Named(string text) =>
    text.Length > 1 && text[0] == '@' && int.TryParse(text[1..], out var number)
        ? (string)typeof(ResourceStrings).GetMethod("LoadString" + number)!.Invoke(null, null)!
        : text;
