/*
 * Checks session behaviour through the host: the first state and schema, refusals during
 * initialization, a new-project broadcast, the licence calls without an embedded key, and subtitle
 * parsing and allocation. Most tests use an initialized harness. The refusal tests start it with
 * initialize: false, so they can call InitializeAsync themselves and then show that later calls
 * fail.
 */
using System.Text.Json;
using App.Resources;
using GarreZa.Services;
using Xunit;

namespace Dorralor.Tests;

public class SessionTests
{
    [Fact]
    public async Task InitializeThenStateAndSchema()
    {
        await using var host = await HostHarness.StartAsync();
        var state = await host.CallAsync(ResourceStrings.LoadString277());
        Assert.Equal(0, state.GetProperty("project").GetProperty("Scenes").GetArrayLength());
        Assert.False(state.GetProperty("dirty").GetBoolean());
        // A fresh session starts with an empty, clean project and an invalid licence.
        Assert.False(state.GetProperty("license").GetProperty("valid").GetBoolean());

        var schema = await host.CallAsync(ResourceStrings.LoadString411());
        // The schema lists SceneElement's Polygon field with its element type spelled as an array.
        var element = schema.GetProperty("models").GetProperty("SceneElement").GetProperty("fields").EnumerateArray()
            .Single(field => field.GetProperty("name").GetString() == "Polygon");
        Assert.Equal("PolygonPoint[]", element.GetProperty("type").GetString());
        Assert.Contains("Model3D", schema.GetProperty("enums").GetProperty("PageElementKind").EnumerateArray().Select(item => item.GetString()));
    }

    [Fact]
    public async Task InitializeRefusesAMachineCodeOutsideThePatternAndTheSessionStaysClosed()
    {
        await using var host = await HostHarness.StartAsync(initialize: false);
        // A machine code made of a single newline is refused. The state call that follows fails
        // too, because initialization never completed.
        await Assert.ThrowsAsync<HostError>(() => host.InitializeAsync("\n"));
        await Assert.ThrowsAsync<HostError>(() => host.CallAsync(ResourceStrings.LoadString277()));
    }

    [Fact]
    public async Task InitializeRefusesAReleaseWhoseProgramDiffersFromItsManifest()
    {
        var manifest = Path.Combine(AppContext.BaseDirectory, ReleaseIntegrity.ManifestFileName);
        var original = File.ReadAllText(manifest);
        try
        {
            // Replacing the first 64 characters of the manifest makes its recorded value disagree
            // with the program.
            File.WriteAllText(manifest, new string('0', 64) + original[64..]);
            await using var host = await HostHarness.StartAsync(initialize: false);
            await Assert.ThrowsAsync<HostError>(() => host.InitializeAsync(HostHarness.MachineCode()));
            await Assert.ThrowsAsync<HostError>(() => host.CallAsync(ResourceStrings.LoadString277()));
        }
        finally { File.WriteAllText(manifest, original); }
    }

    [Fact]
    public async Task NewProjectBroadcastsACleanState()
    {
        await using var host = await HostHarness.StartAsync();
        var state = await host.CallAsync(ResourceStrings.LoadString420());
        Assert.False(state.GetProperty("hasUndo").GetBoolean());
        // The new project's state is also pushed as a notification, not only returned.
        Assert.Contains(host.Notifications, item => item.Method == ResourceStrings.LoadString277());
    }

    [Fact]
    public async Task LicenceRefusesWithoutAnEmbeddedKey()
    {
        await using var host = await HostHarness.StartAsync();
        var status = await host.CallAsync(ResourceStrings.LoadString415());
        Assert.False(status.GetProperty("valid").GetBoolean());
        Assert.Equal(GarreZa.Strings.authorization_not_embedded, status.GetProperty("message").GetString());
        Assert.Equal(JsonValueKind.Null, status.GetProperty("expiresAt").ValueKind);

        // The activation code is sent with surrounding spaces.
        var activated = await host.CallAsync(ResourceStrings.LoadString431(), new Dictionary<string, object?> { [ResourceStrings.LoadString439()] = " CODE-1 " });
        Assert.False(activated.GetProperty("ok").GetBoolean());
        Assert.Equal(GarreZa.Strings.authorization_not_embedded, activated.GetProperty("message").GetString());
        // Activation fails, yet the code is still stored, trimmed to "CODE-1", under
        // AuthorizationCodeKey.
        Assert.Equal("CODE-1", host.Secrets[PlatformRuntime.AuthorizationCodeKey]);
    }

    [Fact]
    public async Task SubtitlesParseAndAllocate()
    {
        await using var host = await HostHarness.StartAsync();
        var cues = await host.CallAsync(ResourceStrings.LoadString413(), new Dictionary<string, object?>
        {
            [ResourceStrings.LoadString433()] = "2\n00:00:03,000 --> 00:00:04,500\nsecond\n\n1\n00:00:01,000 --> 00:00:02,000\nfirst"
        });
        // The parsed cues come back ordered by time, and 00:00:04,500 becomes 4.5 seconds.
        Assert.Equal(["first", "second"], cues.EnumerateArray().Select(cue => cue.GetProperty("Text").GetString()));
        Assert.Equal(4.5, cues[1].GetProperty("EndSeconds").GetDouble());
        // A cue whose start equals its end is refused.
        await Assert.ThrowsAsync<HostError>(() => host.CallAsync(ResourceStrings.LoadString413(), new Dictionary<string, object?>
        {
            [ResourceStrings.LoadString433()] = "1\n00:00:01,000 --> 00:00:01,000\nzero length"
        }));

        var allocated = await host.CallAsync(ResourceStrings.LoadString417(), new Dictionary<string, object?>
        {
            [ResourceStrings.LoadString433()] = "ab\r\n\r\ncdef", [ResourceStrings.LoadString434()] = 6
        });
        // The ends 2 and 6 match the two blocks' lengths, 2 and 4 characters, laid end to end over
        // a total of 6.
        Assert.Equal([2d, 6d], allocated.EnumerateArray().Select(cue => cue.GetProperty("EndSeconds").GetDouble()));
        // A second argument of 0 is refused.
        await Assert.ThrowsAsync<HostError>(() => host.CallAsync(ResourceStrings.LoadString417(), new Dictionary<string, object?>
        {
            [ResourceStrings.LoadString433()] = "ab", [ResourceStrings.LoadString434()] = 0
        }));
    }
}
