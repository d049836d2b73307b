using System.Text.Json;

namespace Dorralor.Host;

public sealed partial class EditorSession
{
    private Task ApplyPatchAsync(JsonElement p) => throw new NotImplementedException();
}
