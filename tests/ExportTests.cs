/*
 * Checks what the host writes for a tour: the preview reported in the state, the standalone
 * preview and playback, the final export and its watermark, and tiles kept as found. It also
 * checks an export permit used directly through KrpanoExporter, with no host. Most tests build a
 * project with Project, whose first scene is tiled and holds two hotspots and whose last scene is
 * the start. They open it in a started host through OpenAsync, make a call, then read the tour.xml
 * beside the written file. Watermarked spots a watermark by light pixels, which the Dark colour of
 * every source image never has.
 */
using System.Text.Json;
using System.Xml.Linq;
using App.Resources;
using GarreZa.Models;
using GarreZa.Services;
using SkiaSharp;
using Xunit;

namespace Dorralor.Tests;

public class ExportTests
{
    [Fact]
    public async Task PreviewOfTheSelectedSceneIsReportedInTheStateAndStartsOnIt()
    {
        await using var host = await HostHarness.StartAsync();
        // The first of the two scenes is tiled and selected on open; the second is untiled and the
        // start scene.
        var project = Project(host.Root, 2);
        await OpenAsync(host, project);

        // The reported preview is a file, and its folder also holds tour.xml.
        var preview = (await host.CallAsync(ResourceStrings.LoadString427())).GetProperty("preview").GetString()!;
        Assert.True(File.Exists(preview));
        var state = await host.CallAsync(ResourceStrings.LoadString277());
        Assert.Equal(preview, state.GetProperty("preview").GetString());
        Assert.Equal(1, state.GetProperty("previewVersion").GetInt32());

        var tour = XElement.Load(Path.Combine(Path.GetDirectoryName(preview)!, "tour.xml"));
        // Open selects the first scene, and the preview starts on it rather than on the start scene.
        Assert.Contains("scene_" + project.Scenes[0].Id, (string?)tour.Attribute("onstart"));
        // The editor's preview is not watermarked; the untiled scene shows its panorama.
        var sphere = tour.Descendants("sphere").Single();
        Assert.DoesNotContain("watermarked", (string?)sphere.Attribute("url"));
        // The sphere's url is relative to the preview's folder.
        Assert.True(File.Exists(Path.Combine(Path.GetDirectoryName(preview)!, (string)sphere.Attribute("url")!)));
    }

    [Fact]
    public async Task StandalonePreviewAndPlaybackExportOneSceneAndRefuseTwoUnlicensed()
    {
        await using var host = await HostHarness.StartAsync();
        var project = Project(host.Root, 1);
        await OpenAsync(host, project);
        // With LoadString436 true the preview is written as a standalone file and reports licensed
        // as false.
        var standalone = await host.CallAsync(ResourceStrings.LoadString427(), new Dictionary<string, object?> { [ResourceStrings.LoadString436()] = true });
        Assert.True(File.Exists(standalone.GetProperty("path").GetString()));
        Assert.False(standalone.GetProperty("licensed").GetBoolean());
        var playback = await host.CallAsync(ResourceStrings.LoadString428());
        Assert.True(File.Exists(playback.GetProperty("path").GetString()));

        // Opening a two-scene project writes tour-2.json beside the earlier tour-1.json, and
        // playback is then refused.
        await OpenAsync(host, Project(host.Root, 2));
        await Assert.ThrowsAsync<HostError>(() => host.CallAsync(ResourceStrings.LoadString428()));
    }

    [Fact]
    public async Task ExportWritesAWatermarkedTourNamingEverySceneAndHotspotAndRefusesANonEmptyFolder()
    {
        await using var host = await HostHarness.StartAsync();
        var project = Project(host.Root, 1);
        await OpenAsync(host, project);
        var folder = Path.Combine(host.Root, "out");
        // One dictionary is reused, gaining a flag before each retry.
        var args = new Dictionary<string, object?> { [ResourceStrings.LoadString289()] = folder };
        // Unlicensed, a final export needs the watermark flag.
        await Assert.ThrowsAsync<HostError>(() => host.CallAsync(ResourceStrings.LoadString412(), args));
        args[ResourceStrings.LoadString379()] = true;
        var result = await host.CallAsync(ResourceStrings.LoadString412(), args);
        Assert.True(File.Exists(result.GetProperty("path").GetString()));

        var tour = XElement.Load(Path.Combine(folder, "tour.xml"));
        var scene = project.Scenes[0];
        // The single scene is named scene_ plus its id. Hotspots are named hs_ plus their id, in
        // the order of the scene's elements.
        Assert.Equal(["scene_" + scene.Id], tour.Elements("scene").Select(item => (string?)item.Attribute("name")));
        Assert.Equal(scene.Elements.Select(item => "hs_" + item.Id), tour.Descendants("hotspot").Select(item => (string?)item.Attribute("name")));
        // The last hotspot is the polygon, written as one point element per vertex, three in all.
        Assert.Equal(3, tour.Descendants("hotspot").Last().Elements("point").Count());
        // The first hotspot links to its own scene, so its onclick loads scene_ with that same id.
        Assert.Contains("loadscene(scene_" + scene.Id, (string?)tour.Descendants("hotspot").First().Attribute("onclick"));
        // The default icon is the viewer's, copied into the media folder.
        Assert.True(File.Exists(Path.Combine(folder, (string)tour.Descendants("hotspot").First().Attribute("url")!)));
        var face = Path.Combine(folder, ResourceStrings.LoadString144(), "tiles-" + scene.Id, "f.jpg");
        // The exported front face is checked against its tiled source, and light pixels in it show
        // the watermark was applied.
        Assert.True(Watermarked(Path.Combine(scene.PanoramaTileFolder, "f.jpg"), face));

        // The folder now holds the tour, so a second export into it is refused unless allowed.
        await Assert.ThrowsAsync<HostError>(() => host.CallAsync(ResourceStrings.LoadString412(), args));
        // With LoadString296 true, the same non-empty folder is accepted.
        args[ResourceStrings.LoadString296()] = true;
        await host.CallAsync(ResourceStrings.LoadString412(), args);
    }

    [Fact]
    public async Task TilesNamedWithPaddedRowsAndColumnsAreExportedAsTheyAreWithoutARebuild()
    {
        await using var host = await HostHarness.StartAsync();
        var project = Project(host.Root, 1);
        var tiles = project.Scenes[0].PanoramaTileFolder;
        // The tile folder's own tour.xml declares zero-padded rows and columns in tile_path. To
        // match, each face gets one 256-pixel tile at l1/01_01.jpg.
        File.WriteAllText(Path.Combine(tiles, "tour.xml"), "<krpano><scene><cube><level tiles_size=\"256,256\" tile_path=\"%i/l%l/%0y_%0c.jpg\"/></cube></scene></krpano>");
        foreach (var face in new[] { "f", "r", "b", "l", "u", "d" }) HostHarness.Jpeg(Path.Combine(tiles, face, "l1", "01_01.jpg"), 256, 256, Dark);
        await OpenAsync(host, project);

        var preview = (await host.CallAsync(ResourceStrings.LoadString427(), new Dictionary<string, object?> { [ResourceStrings.LoadString436()] = true })).GetProperty("path").GetString()!;
        var state = await host.CallAsync(ResourceStrings.LoadString277());
        // The tile folder is still the one given and no undo step appeared, so neither opening nor
        // previewing rebuilt the tiles.
        Assert.Equal(tiles, state.GetProperty("project").GetProperty("Scenes")[0].GetProperty("PanoramaTileFolder").GetString());
        Assert.False(state.GetProperty("hasUndo").GetBoolean());
        // The cube url keeps the layout in other placeholders: %i becomes %s, %0y becomes %0v and
        // %0c becomes %0h, while l%l and the zero padding stay as they were.
        Assert.EndsWith("%s/l%l/%0v_%0h.jpg", (string?)XElement.Load(Path.Combine(Path.GetDirectoryName(preview)!, "tour.xml")).Descendants("cube").Single().Attribute("url"));
    }

    [Fact]
    public void APermitRedeemsOnceForItsProjectAndFolderAndLeavesTheTourUnwatermarked()
    {
        // No host runs here: the exporter is called directly inside a temporary folder that
        // finally removes.
        var root = Directory.CreateTempSubdirectory("dorralor-permit-").FullName;
        try
        {
            var project = Project(root, 1);
            var folder = Path.Combine(root, "out");
            // The fingerprint is computed from this project and the out folder, so the permit fits
            // only that pair.
            var permit = new ExportPermit("", "", "", "", ExportPermit.ComputeFingerprint(project, folder));
            // Another folder does not match the fingerprint, and the export is refused.
            Assert.Throws<InvalidOperationException>(() => KrpanoExporter.Export(project, Path.Combine(root, "other"), null, new KrpanoExportOptions(Permit: permit)));
            KrpanoExporter.Export(project, folder, null, new KrpanoExportOptions(Permit: permit));
            Assert.False(Watermarked(Path.Combine(project.Scenes[0].PanoramaTileFolder, "f.jpg"),
                Path.Combine(folder, ResourceStrings.LoadString144(), "tiles-" + project.Scenes[0].Id, "f.jpg")));
            // AllowNonEmpty rules out the full folder as the cause, so this refusal comes from the
            // permit already having been used.
            Assert.Throws<InvalidOperationException>(() => KrpanoExporter.Export(project, folder, null, new KrpanoExportOptions(Permit: permit, AllowNonEmpty: true)));
        }
        finally { Directory.Delete(root, true); }
    }

    /// <summary>
    /// Red 20 and green 40 sit far below the 150 that Watermarked looks for.
    /// </summary>
    private static readonly SKColor Dark = new(20, 40, 90);

    /// <summary>Opens the project in the session, which selects its first scene.</summary>
    private static Task<JsonElement> OpenAsync(HostHarness host, TourProject project) =>
        host.OpenAsync(project, Path.Combine(host.Root, "tour-" + project.Scenes.Count + ".json"));

    /// <summary>
    /// The first scene has six cube faces and two hotspots (one linking back to it with the default
    /// icon, one polygon); the others are untiled, and the last is the start scene.
    /// </summary>
    private static TourProject Project(string root, int scenes)
    {
        var project = new TourProject { Name = "tour" };
        for (var index = 0; index < scenes; index++)
        {
            var folder = Path.Combine(root, "scene" + index);
            // Every scene gets a dark 512 by 256 panorama in its own folder.
            var scene = new TourScene { Name = "Scene " + index, PanoramaPath = HostHarness.Jpeg(Path.Combine(folder, "pano.jpg"), 512, 256, Dark) };
            if (index == 0)
            {
                foreach (var face in new[] { "f", "r", "b", "l", "u", "d" })
                    HostHarness.Jpeg(Path.Combine(folder, "tiles", face + ".jpg"), 256, 256, Dark);
                scene.PanoramaTileFolder = Path.Combine(folder, "tiles");
                // TargetSceneId is this scene's own id, so the link leads back to it, and with no
                // icon set the hotspot uses the default.
                scene.Elements.Add(new SceneElement { Name = "back", Ath = 10, Atv = 5, TargetSceneId = scene.Id });
                // The three vertices come out as three point elements in the exported polygon
                // hotspot.
                scene.Elements.Add(new SceneElement { Name = "area", Polygon = [new() { HorizontalAngle = 1 }, new() { HorizontalAngle = 9 }, new() { VerticalAngle = 9 }] });
            }
            project.Scenes.Add(scene);
        }
        // This is set after the loop, so with one scene the tiled scene is also the start scene.
        project.Scenes[^1].IsStartScene = true;
        return project;
    }

    /// <summary>The plain dark source has no light pixels, so any in the copy come from the watermark.</summary>
    private static bool Watermarked(string source, string copy)
    {
        using var original = SKBitmap.Decode(source);
        using var exported = SKBitmap.Decode(copy);
        // Equal widths show the copy is the face itself at its own size.
        Assert.Equal(original.Width, exported.Width);
        // A pixel counts as light only when both red and green exceed 150, far above anything JPEG
        // noise makes of the dark colour.
        return exported.Pixels.Any(pixel => pixel.Red > 150 && pixel.Green > 150);
    }
}
