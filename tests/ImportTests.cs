/*
 * Drives the host's import call with generated panoramas and binary glTF files, checking the
 * scenes it creates or replaces. It also checks the files it writes, its notifications and its
 * undo steps. Helpers build the call arguments, pull the scene list out of a returned state and
 * list the face images expected in a scene's tile folder. Each test starts its own harness and
 * disposes it with await using.
 */
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using App.Resources;
using GarreZa.Services;
using SkiaSharp;
using Xunit;

namespace Dorralor.Tests;

public class ImportTests
{
    /// <summary>A minimal binary glTF: header, then one JSON chunk padded with spaces to 4 bytes.</summary>
    private static string Glb(HostHarness host, string name, uint version = 2)
    {
        // The JSON chunk is 27 bytes, so padded is (27 + 3) / 4 * 4 = 28 and one space is
        // appended.
        var json = Encoding.UTF8.GetBytes("{\"asset\":{\"version\":\"2.0\"}}");
        var padded = (json.Length + 3) / 4 * 4;
        var path = Path.Combine(host.Root, name);
        using var writer = new BinaryWriter(File.Create(path));
        // These are the glTF binary header fields: magic, version and total length. The total is
        // the 12-byte header plus the 8-byte chunk header plus the padded data, so 20 + 28 = 48
        // bytes for this JSON.
        writer.Write(0x46546C67u); writer.Write(version); writer.Write((uint)(20 + padded));
        // This is the chunk header (padded length, then the JSON chunk type), followed by the JSON
        // bytes.
        writer.Write((uint)padded); writer.Write(0x4E4F534Au); writer.Write(json);
        writer.Write(Enumerable.Repeat((byte)' ', padded - json.Length).ToArray());
        return path;
    }

    /// <summary>
    /// Sends the file list, adding the target argument only when a scene id is given. The
    /// replacement test passes that id so the import is applied to the existing scene.
    /// </summary>
    private static Task<JsonElement> Import(HostHarness host, string[] files, string? target = null)
    {
        var args = new Dictionary<string, object?> { [ResourceStrings.LoadString79()] = files };
        if (target is not null) args[ResourceStrings.LoadString394()] = target;
        return host.CallAsync(ResourceStrings.LoadString432(), args);
    }

    private static JsonElement[] Scenes(JsonElement state) => state.GetProperty("project").GetProperty("Scenes").EnumerateArray().ToArray();

    /// <summary>
    /// These are the six face images expected directly under the scene's PanoramaTileFolder, one
    /// JPEG per letter.
    /// </summary>
    private static string[] Faces(JsonElement scene) =>
        new[] { "f", "r", "b", "l", "u", "d" }.Select(face => Path.Combine(scene.GetProperty("PanoramaTileFolder").GetString()!, face + ".jpg")).ToArray();

    [Fact]
    public async Task ImportingAPanoramaShowsAQuickPreviewThenTilesItAsASecondStep()
    {
        await using var host = await HostHarness.StartAsync();
        // A 2048x1024 image keeps the 2:1 shape the importer accepts, as the refusal test shows.
        var pano = HostHarness.Jpeg(Path.Combine(host.Root, "hall.jpg"), 2048, 1024, SKColors.Teal);
        var state = await Import(host, [pano]);

        var scene = Scenes(state).Single();
        Assert.Equal("hall", scene.GetProperty("Name").GetString());
        Assert.Equal(pano, scene.GetProperty("PanoramaPath").GetString());
        Assert.All(Faces(scene), face => Assert.True(File.Exists(face)));
        var preview = state.GetProperty("preview").GetString()!;
        Assert.True(File.Exists(preview));
        // The quick preview is a 1600-wide JPEG, published before the tiles were built.
        var quick = Path.Combine(Path.GetDirectoryName(preview)!, ResourceStrings.LoadString398() + scene.GetProperty("Id").GetString() + ResourceStrings.LoadString399());
        using (var codec = SKCodec.Create(quick))
        {
            Assert.Equal(SKEncodedImageFormat.Jpeg, codec.EncodedFormat);
            // Scaling 2048x1024 to 1600 wide keeps the 2:1 ratio, giving 1600x800.
            Assert.Equal(new SKSizeI(1600, 800), codec.Info.Size);
        }
        // Every published state is collected, so the test can find the one sent before tiling
        // finished.
        var published = host.Notifications.Where(item => item.Method == ResourceStrings.LoadString277()).Select(item => Scenes(item.Params)).ToArray();
        // An empty PanoramaTileFolder in a published state shows the scene was broadcast before
        // its tiles existed.
        Assert.Contains(published, scenes => scenes.Length == 1 && scenes[0].GetProperty("PanoramaTileFolder").GetString() == "");
        // The progress notification must carry a numeric percent that reaches exactly 100.
        Assert.Contains(host.Notifications, item => item.Method == ResourceStrings.LoadString290()
            && item.Params.GetProperty("percent").ValueKind == JsonValueKind.Number && item.Params.GetProperty("percent").GetDouble() == 100);

        // Two history steps: undo drops the tiles, a second undo the scene.
        var undone = await host.CallAsync(ResourceStrings.LoadString423());
        Assert.Equal("", Scenes(undone).Single().GetProperty("PanoramaTileFolder").GetString());
        Assert.Empty(Scenes(await host.CallAsync(ResourceStrings.LoadString423())));
    }

    [Fact]
    public async Task WithoutALicenceOnlyTheFirstOfSeveralGoesIntoAnEmptyProjectAndNoMoreAfterIt()
    {
        await using var host = await HostHarness.StartAsync();
        // Both panoramas are valid 2:1 images, so a refusal can only come from the missing
        // licence, not from the files.
        var a = HostHarness.Jpeg(Path.Combine(host.Root, "a.jpg"), 1024, 512, SKColors.Red);
        var b = HostHarness.Jpeg(Path.Combine(host.Root, "b.jpg"), 1024, 512, SKColors.Blue);
        var state = await Import(host, [a, b]);
        // Only the first file, a, becomes a scene, even though two were sent.
        Assert.Equal(a, Scenes(state).Single().GetProperty("PanoramaPath").GetString());
        Assert.True(state.GetProperty("editingMessage").GetString() == ResourceStrings.LoadString397());

        // Once the project holds one scene, a further unlicensed import is refused outright.
        var refused = await Assert.ThrowsAsync<HostError>(() => Import(host, [b]));
#pragma warning disable xUnit2009 // Assert.EndsWith would print the host's hidden text on failure.
        Assert.True(refused.Message.EndsWith(ResourceStrings.LoadString396(), StringComparison.Ordinal));
#pragma warning restore xUnit2009
        // The refused import left the project at its single scene.
        Assert.Single(Scenes(await host.CallAsync(ResourceStrings.LoadString277())));
    }

    [Fact]
    public async Task ReplacingAScenesPanoramaRebuildsItsTilesAndAModelReplacesTheTiles()
    {
        await using var host = await HostHarness.StartAsync();
        var id = Scenes(await Import(host, [HostHarness.Jpeg(Path.Combine(host.Root, "old.jpg"), 1024, 512, SKColors.Red)]))[0].GetProperty("Id").GetString()!;
        // The red panorama's face bytes are kept, so the rebuilt faces can be shown to differ
        // after the yellow replacement.
        var before = Faces(Scenes(await host.CallAsync(ResourceStrings.LoadString277()))[0]).Select(File.ReadAllBytes).ToArray();

        var other = HostHarness.Jpeg(Path.Combine(host.Root, "new.jpg"), 1024, 512, SKColors.Yellow);
        // Passing the scene id as the target replaces that scene's panorama instead of adding a
        // scene.
        var scene = Scenes(await Import(host, [other], id)).Single();
        Assert.Equal(id, scene.GetProperty("Id").GetString());
        Assert.Equal(other, scene.GetProperty("PanoramaPath").GetString());
        // Only the first face is compared, since a differently coloured source is enough to change
        // it.
        Assert.NotEqual(before[0], File.ReadAllBytes(Faces(scene)[0]));

        var model = Glb(host, "room.glb");
        // Importing a model into the same scene clears both its panorama path and its tile folder.
        scene = Scenes(await Import(host, [model], id)).Single();
        Assert.Equal(model, scene.GetProperty("World3D").GetProperty("SourcePath").GetString());
        Assert.Equal("", scene.GetProperty("PanoramaPath").GetString());
        Assert.Equal("", scene.GetProperty("PanoramaTileFolder").GetString());
    }

    [Fact]
    public async Task AFailingToolLeavesTheSceneUntiledAndNamesItsLog()
    {
        await using var host = await HostHarness.StartAsync();
        // The tiling tool is overwritten with a shell script that prints "broken" to standard
        // error and exits with status 4.
        File.WriteAllText(PanoToolService.FindToolPath(host.Resources), "#!/bin/sh\necho broken >&2\nexit 4\n");
        var state = await Import(host, [HostHarness.Jpeg(Path.Combine(host.Root, "a.jpg"), 1024, 512, SKColors.Red)]);
        Assert.Equal("", Scenes(state).Single().GetProperty("PanoramaTileFolder").GetString());
        // The message is expected to contain an absolute path ending in .log. The regex takes the
        // first run of non-space characters that starts with a slash.
        var log = Regex.Match(state.GetProperty("editingMessage").GetString()!, @"/\S+\.log").Value;
        // The log holds the tool's standard error output.
        Assert.Equal("broken", File.ReadAllText(log).Trim());
    }

    [Fact]
    public async Task AGlbBecomesA3DSceneWithAPreview()
    {
        await using var host = await HostHarness.StartAsync();
        // The upper-case .GLB extension is still taken as a model.
        var model = Glb(host, "Room.GLB");
        var state = await Import(host, [model]);
        var scene = Scenes(state).Single();
        Assert.Equal(model, scene.GetProperty("World3D").GetProperty("SourcePath").GetString());
        Assert.Equal("", scene.GetProperty("PanoramaTileFolder").GetString());
        Assert.True(File.Exists(state.GetProperty("preview").GetString()));
    }

    [Fact]
    public async Task FilesThatAreNotA2To1PanoramaOrAValidGlbAreRefusedWithoutAScene()
    {
        await using var host = await HostHarness.StartAsync();
        // A 1024x1024 image is not 2:1, and the second file is a glTF binary with version 1.
        var square = HostHarness.Jpeg(Path.Combine(host.Root, "square.jpg"), 1024, 1024, SKColors.Green);
        var wrongVersion = Glb(host, "old.glb", version: 1);
        foreach (var file in new[] { square, wrongVersion })
            await Assert.ThrowsAsync<HostError>(() => Import(host, [file]));
        // Neither refusal left a scene behind.
        Assert.Empty(Scenes(await host.CallAsync(ResourceStrings.LoadString277())));
    }
}
