/*
 * Drives a started host's editing session through one call, LoadString425, and checks the full
 * state each edit returns. The "edit" key names the action and the other keys carry its arguments.
 * Each test first imports one black panorama, so the project starts with one scene, and Scene
 * reads that scene back from each state. Argument keys come from S by number, the names the
 * session itself uses. The tests cover hotspots, page elements, frames, assets, sand-table spots
 * and scenes, then edits that must be refused.
 */
using System.Text.Json;
using App.Resources;
using GarreZa.Models;
using GarreZa.Services;
using SkiaSharp;
using Xunit;

namespace Dorralor.Tests;

public class EditTests
{
    /// <summary>The value of ResourceStrings.LoadStringN(), for the keys and actions the session names through it.</summary>
    private static string S(int n) => (string)typeof(ResourceStrings).GetMethod("LoadString" + n)!.Invoke(null, null)!;

    /// <summary>Imports one panorama through import (@432) and returns the host and its state.</summary>
    private static async Task<(HostHarness Host, JsonElement State)> ImportAsync()
    {
        // The harness owns the started host, and the tuple hands it to the caller, which must
        // dispose it with await using.
        var host = await HostHarness.StartAsync();
        // This 1024 by 512 image is the only file imported, so the state holds a single scene.
        var panorama = HostHarness.Jpeg(Path.Combine(host.Root, "pano.jpg"), 1024, 512, SKColors.Black);
        return (host, await host.CallAsync(ResourceStrings.LoadString432(), new Dictionary<string, object?> { [S(79)] = new[] { panorama } }));
    }

    private static Task<JsonElement> Edit(HostHarness host, string action, Dictionary<string, object?>? args = null)
    {
        args ??= new();
        // The key is set after the null check, so it also lands in a dictionary the caller passed
        // in, overwriting any "edit" the caller put there.
        args["edit"] = action;
        // Every edit goes through this one call, and a refusal comes back as HostError, which the
        // last test relies on.
        return host.CallAsync(ResourceStrings.LoadString425(), args);
    }

    /// <summary>
    /// Only the first scene is read; in every test here that is the imported one until it is
    /// removed.
    /// </summary>
    private static JsonElement Scene(JsonElement state) => state.GetProperty("project").GetProperty("Scenes")[0];

    [Fact]
    public async Task HotspotsAreAddedPatchedReorderedGroupedAndRemovedAsUndoSteps()
    {
        var (host, state) = await ImportAsync();
        await using var _ = host;
        // The new hotspot takes the type and angle passed (Ath 30) and the default name Hotspot 1.
        // It also becomes the selection, so the next patch and move act on it without naming it.
        state = await Edit(host, "addHotspot", new() { ["type"] = "Link", [S(136)] = 30.0 });
        var first = state.GetProperty("selectedItemId").GetString()!;
        var hotspot = Scene(state).GetProperty("Elements")[0];
        Assert.Equal(("Link", 30.0, "Hotspot 1"), (hotspot.GetProperty("Type").GetString(), hotspot.GetProperty("Ath").GetDouble(), hotspot.GetProperty("Name").GetString()));

        // This patch names no hotspot, so it renames the selected one, the first, to Door. The
        // next addHotspot selects the new Hotspot 2, and a move of -1 puts it ahead of Door.
        state = await Edit(host, "patch", new() { ["target"] = S(47), ["values"] = new { Name = "Door" } });
        state = await Edit(host, "addHotspot");
        state = await Edit(host, "moveHotspot", new() { [S(84)] = -1 });
        Assert.Equal(["Hotspot 2", "Door"], Scene(state).GetProperty("Elements").EnumerateArray().Select(e => e.GetProperty("Name").GetString()));

        // Reselecting by the saved id puts Door back in focus, now at index 1, so the group checks
        // read Elements[1].
        state = await Edit(host, "selectHotspot", new() { [S(102)] = first });
        state = await Edit(host, "hotspotGroup", new() { [S(64)] = "Rooms" });
        state = await Edit(host, "hotspotGroup", new() { [S(60)] = S(66), [S(64)] = "Rooms" });
        Assert.Equal("Rooms", Scene(state).GetProperty("Elements")[1].GetProperty("Group").GetString());

        // Reorder within the group only: the one grouped hotspot has no neighbour to swap with.
        state = await Edit(host, "moveHotspot", new() { [S(84)] = -1, ["group"] = "Rooms" });
        Assert.Equal("Door", Scene(state).GetProperty("Elements")[1].GetProperty("Name").GetString());

        // The call through LoadString423 leaves Door's Group empty and the call through
        // LoadString424 gives back Rooms, the undo steps the test's name speaks of. One step back
        // already reaches the grouping, so the group-only move that changed nothing left no step
        // of its own.
        state = await host.CallAsync(ResourceStrings.LoadString423());
        Assert.Equal("", Scene(state).GetProperty("Elements")[1].GetProperty("Group").GetString());
        state = await host.CallAsync(ResourceStrings.LoadString424());
        Assert.Equal("Rooms", Scene(state).GetProperty("Elements")[1].GetProperty("Group").GetString());

        // No hotspot is named here, so the selected Door is removed; Hotspot 2 stays and the
        // selection is cleared.
        state = await Edit(host, "removeHotspot");
        Assert.Equal(1, Scene(state).GetProperty("Elements").GetArrayLength());
        Assert.Equal(JsonValueKind.Null, state.GetProperty("selectedItemId").ValueKind);
    }

    [Fact]
    public async Task PageElementsAreAddedResetCentredMovedByTheViewerAndRemovedWithTheirReferences()
    {
        var (host, state) = await ImportAsync();
        await using var _ = host;
        // The scene id is kept for the viewer's report below, which names both the scene and the
        // page it moved.
        var sceneId = Scene(state).GetProperty("Id").GetString()!;
        // The new page is a Text page with four corners laid out about the angle passed. At 40 the
        // first corner's Ath is 28, twelve degrees less.
        state = await Edit(host, "addPage", new() { [S(136)] = 40.0 });
        var page = Scene(state).GetProperty("PageElements")[0];
        var pageId = page.GetProperty("Id").GetString()!;
        // The preview is rebuilt and the viewer is handed the page elements.
        Assert.Equal((true, 3, ""), (state.GetProperty("hasPreview").GetBoolean(), state.GetProperty("previewVersion").GetInt32(),
            state.GetProperty("editingMessage").GetString()));
        Assert.Contains(pageId, state.GetProperty("editingCode").GetString());
        Assert.Equal(("Text", "Text", 4), (page.GetProperty("Kind").GetString(), page.GetProperty("Text").GetString(), page.GetProperty("Corners").GetArrayLength()));
        Assert.Equal(28.0, page.GetProperty("Corners")[0].GetProperty("Ath").GetDouble());

        // FontSize rides along in the same values object, and only Text is checked.
        state = await Edit(host, "patch", new() { ["target"] = S(53), ["values"] = new { Text = "Hello", FontSize = 40 } });
        Assert.Equal("Hello", Scene(state).GetProperty("PageElements")[0].GetProperty("Text").GetString());
        // A subtitle background is a hex colour or one of the semantic tokens.
        foreach (var colour in new[] { "#80336699", "$color_neutral_translucent_dark" })
            state = await Edit(host, "patch", new() { ["target"] = S(53), ["values"] = new { SubtitleStyle = new { BackgroundColor = colour } } });
        // Both colours were accepted in turn, so the token from the second patch is what remains.
        Assert.Equal("$color_neutral_translucent_dark", Scene(state).GetProperty("PageElements")[0].GetProperty("SubtitleStyle").GetProperty("BackgroundColor").GetString());
        // Resetting to Video changes the kind, and the page comes back with FitMediaOnLoad true.
        state = await Edit(host, "resetPage", new() { ["kind"] = "Video" });
        page = Scene(state).GetProperty("PageElements")[0];
        Assert.Equal(("Video", true), (page.GetProperty("Kind").GetString(), page.GetProperty("FitMediaOnLoad").GetBoolean()));

        // The viewer drags the page; the corners it reports become the page's corners.
        var corners = new[] { new { Ath = 1.0, Atv = 1.0 }, new { Ath = 2.0, Atv = 1.0 }, new { Ath = 2.0, Atv = 2.0 }, new { Ath = 1.0, Atv = 2.0 } };
        // The report names the scene and page by id, and its four corners replace the page's, so
        // Corners[1] becomes the second one reported, Ath 2.
        state = await Edit(host, "viewer", new() { [S(98)] = S(127), [S(100)] = sceneId, [S(102)] = pageId, [S(130)] = corners });
        Assert.Equal(2.0, Scene(state).GetProperty("PageElements")[0].GetProperty("Corners")[1].GetProperty("Ath").GetDouble());
        // Centring at 100 puts the first corner at 88, the same twelve degrees left as at
        // creation, even though the dragged corners were only one degree apart.
        state = await Edit(host, "centrePage", new() { [S(136)] = 100.0 });
        Assert.Equal(88.0, Scene(state).GetProperty("PageElements")[0].GetProperty("Corners")[0].GetProperty("Ath").GetDouble());

        // A hotspot whose click shows the page loses that action when the page goes.
        await Edit(host, "addHotspot");
        // The hotspot added just before is the selection, so this patch gives it one Click
        // interaction whose Show action targets the page.
        await Edit(host, "patch", new() { ["target"] = S(47), ["values"] = new { Interactions = new[] { new { Trigger = "Click", Actions = new[] { new { Type = "Show", TargetId = pageId } } } } } });
        // Selecting the page makes it the one removePage takes.
        await Edit(host, "selectPage", new() { [S(102)] = pageId });
        state = await Edit(host, "removePage");
        Assert.Equal(0, Scene(state).GetProperty("PageElements").GetArrayLength());
        // The interaction itself stays; only its action list is emptied.
        Assert.Equal(0, Scene(state).GetProperty("Elements")[0].GetProperty("Interactions")[0].GetProperty("Actions").GetArrayLength());
        // The message begins with "1 ", in line with the one Show action that was cleared.
        Assert.StartsWith("1 ", state.GetProperty("editingMessage").GetString());
    }

    [Fact]
    public async Task FramesAssetsAndSandSpotsEditTheirListsAndScenesAreSelectedAndRemoved()
    {
        var (host, state) = await ImportAsync();
        await using var _ = host;
        var sceneId = Scene(state).GetProperty("Id").GetString()!;
        // The two names sort differently by text and by number: compared ordinally, f10 comes
        // before f2.
        var files = new[] { "f10.png", "f2.png" }.Select(name => Path.Combine(host.Root, name)).ToArray();
        foreach (var file in files)
        {
            // Each file is a real 4 by 4 PNG rather than an empty file.
            using var bitmap = new SKBitmap(4, 4);
            using var stream = File.Create(file);
            bitmap.Encode(stream, SKEncodedImageFormat.Png, 100);
        }
        await Edit(host, "addPage", new() { ["kind"] = "Frames" });
        state = await Edit(host, "frames", new() { [S(76)] = S(53), [S(79)] = files });
        // The frames are sent as f10 then f2 and come back as f2 then f10.
        Assert.Equal(files.Reverse(), Scene(state).GetProperty("PageElements")[0].GetProperty("Frames").EnumerateArray().Select(f => f.GetString()));

        await Edit(host, "addHotspot");
        state = await Edit(host, "assets", new() { [S(79)] = files });
        // After this second call, at index 0 with S(84) set to 1, the hotspot's assets read f2
        // then f10, the reverse of the order sent.
        state = await Edit(host, "assets", new() { [S(61)] = S(83), [S(78)] = 0, [S(84)] = 1 });
        var hotspot = Scene(state).GetProperty("Elements")[0];
        Assert.Equal(files.Reverse(), hotspot.GetProperty("Assets").EnumerateArray().Select(a => a.GetProperty("SourcePath").GetString()));

        // The first call adds one spot for the scene at 0.25. The second, naming index 0, leaves
        // its Left at 0.75, and the third, again at index 0, empties the list.
        state = await Edit(host, "sandSpot", new() { [S(90)] = sceneId, [S(92)] = 0.25 });
        state = await Edit(host, "sandSpot", new() { [S(88)] = S(83), [S(78)] = 0, [S(90)] = sceneId, [S(92)] = 0.75 });
        Assert.Equal(0.75, Scene(state).GetProperty("SandTable").GetProperty("Spots")[0].GetProperty("Left").GetDouble());
        state = await Edit(host, "sandSpot", new() { [S(88)] = S(68), [S(78)] = 0 });
        Assert.Equal(0, Scene(state).GetProperty("SandTable").GetProperty("Spots").GetArrayLength());

        // Choosing the scene clears the hotspot selection left over from addHotspot.
        state = await Edit(host, "selectScene", new() { [S(100)] = sceneId });
        Assert.Equal(JsonValueKind.Null, state.GetProperty("selectedItemId").ValueKind);
        // Removing the only scene leaves no scenes and no selected scene.
        state = await Edit(host, "removeScene", new() { [S(100)] = sceneId });
        Assert.Equal(0, state.GetProperty("project").GetProperty("Scenes").GetArrayLength());
        Assert.Equal(JsonValueKind.Null, state.GetProperty("selectedSceneId").ValueKind);
    }

    [Fact]
    public async Task EditsAreRefusedForAStaleVersionAnUnknownTargetOrABadValueAndForAnUnlicensedTourOfTwoScenes()
    {
        var (host, state) = await ImportAsync();
        await using var _ = host;
        // Each of these is refused: an unknown target, a bad DefaultLanguage, a type of 99, and a
        // selectedItemId that names no item.
        await Assert.ThrowsAsync<HostError>(() => Edit(host, "patch", new() { ["target"] = "nowhere", ["values"] = new { Name = "x" } }));
        await Assert.ThrowsAsync<HostError>(() => Edit(host, "patch", new() { ["target"] = S(46), ["values"] = new { DefaultLanguage = 5 } }));
        await Assert.ThrowsAsync<HostError>(() => Edit(host, "addHotspot", new() { ["type"] = 99 }));
        await Assert.ThrowsAsync<HostError>(() => Edit(host, "patch", new() { ["selectedItemId"] = "gone", ["target"] = S(46), ["values"] = new { Name = "x" } }));
        // An inverted field of view or vertical limit is refused before anything is written.
        await Assert.ThrowsAsync<HostError>(() => Edit(host, "patch", new() { ["target"] = S(54), ["values"] = new { FovMin = 150 } }));
        await Assert.ThrowsAsync<HostError>(() => Edit(host, "patch", new() { ["target"] = S(56), ["values"] = new { VAovMin = 60, VAovMax = 30 } }));
        // None of the six refusals moved editVersion from its value after import, and the scene's
        // view settings read the same byte for byte.
        var after = await host.CallAsync(ResourceStrings.LoadString277());
        Assert.Equal(state.GetProperty("editVersion").GetInt32(), after.GetProperty("editVersion").GetInt32());
        Assert.Equal(Scene(state).GetProperty("InitialView").GetRawText(), Scene(after).GetProperty("InitialView").GetRawText());
        Assert.Equal(Scene(state).GetProperty("ViewLimit").GetRawText(), Scene(after).GetProperty("ViewLimit").GetRawText());
        // A page's movement keeps its vertical limits within -90 to 90.
        await Edit(host, "addPage");
        await Assert.ThrowsAsync<HostError>(() => Edit(host, "patch", new() { ["target"] = S(53), ["values"] = new { Movement = new { Span = 360, MinAtv = -500, MaxAtv = 90 } } }));

        // The projectVersion is read before the call through LoadString420 and no longer matches
        // afterwards. The patch carrying it is therefore refused, and Name stays empty.
        var old = state.GetProperty("projectVersion").GetString();
        await host.CallAsync(ResourceStrings.LoadString420());
        await Assert.ThrowsAsync<HostError>(() => Edit(host, "patch", new() { ["projectVersion"] = old, ["target"] = S(46), ["values"] = new { Name = "x" } }));
        Assert.Equal("", (await host.CallAsync(ResourceStrings.LoadString277())).GetProperty("project").GetProperty("Name").GetString());

        // Editing a tour of more than one scene needs a licence, which this build never has.
        var file = Path.Combine(host.Root, "two.json");
        // The open project is replaced by one with two empty scenes, so the same patch that would
        // name the tour is now refused.
        await host.OpenAsync(new TourProject { Scenes = [new TourScene(), new TourScene()] }, file);
        await Assert.ThrowsAsync<HostError>(() => Edit(host, "patch", new() { ["target"] = S(46), ["values"] = new { Name = "x" } }));
    }
}
