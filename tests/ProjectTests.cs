/*
 * Checks project persistence through the host: opening, saving to another path, the
 * recent-projects list, undo and redo across an import, rejection of an invalid file, and
 * packaging into a zip that opens again from its unpacked folder. DefaultsProject builds one scene
 * holding every hotspot type and page element kind, with their content reset by HotspotLibrary, so
 * a round trip covers every model shape. Projects are compared through ProjectStore.Snapshot of
 * the original and of the state restored from the host's JSON.
 */
using System.IO.Compression;
using System.Text.Json;
using App.Resources;
using GarreZa.Models;
using GarreZa.Services;
using SkiaSharp;
using Xunit;

namespace Dorralor.Tests;

public class ProjectTests
{
    /// <summary>A project made from the models' defaults: one scene on a real panorama, a hotspot of
    /// each type, a page element of each kind, a text style, a guide step and a subtitle.</summary>
    private static TourProject DefaultsProject(string folder)
    {
        // The panorama is a real 256x128 JPEG, so the file-copying and packaging steps have bytes
        // to move.
        var scene = new TourScene { Name = "hall", PanoramaPath = Panorama(folder), IsStartScene = true };
        foreach (var type in Enum.GetValues<SceneElementType>())
        {
            var element = new SceneElement { Name = type.ToString() };
            // ResetContent fills each element with the content its type starts with, for example a
            // default icon or text.
            HotspotLibrary.ResetContent(element, type);
            scene.Elements.Add(element);
        }
        foreach (var kind in Enum.GetValues<PageElementKind>())
        {
            var page = new PageElement { Name = kind.ToString() };
            HotspotLibrary.ResetContent(page, kind);
            scene.PageElements.Add(page);
        }
        // Subtitles and their style are put only on the first page element.
        scene.PageElements[0].SubtitleStyle = new SubtitleStyle();
        scene.PageElements[0].Subtitles.Add(new SubtitleCue { StartSeconds = 0, EndSeconds = 2, Text = "hello" });
        var project = new TourProject { Name = "tour", Scenes = { scene } };
        project.TextStyles.Add(new NamedTextStyle());
        // The guide step refers to the scene by its Id, so the restored project must keep the
        // reference valid.
        project.GuideSteps.Add(new GuideStep { SceneId = scene.Id });
        return project;
    }

    private static string Panorama(string folder) => HostHarness.Jpeg(Path.Combine(folder, "pano.jpg"), 256, 128, SKColors.SteelBlue);

    private static Dictionary<string, object?> PathArg(string path) => new() { [ResourceStrings.LoadString362()] = path };

    [Fact]
    public async Task SaveThenOpenGivesTheSameProject()
    {
        await using var host = await HostHarness.StartAsync();
        var file = Path.Combine(host.Root, "tour.json");
        var project = DefaultsProject(host.Root);

        // OpenAsync both writes the project to the file and opens it. A freshly opened project
        // must report the file and not be dirty.
        var opened = await host.OpenAsync(project, file);
        Assert.Equal(file, opened.GetProperty("projectFile").GetString());
        Assert.False(opened.GetProperty("dirty").GetBoolean());
        Assert.Equal(ProjectStore.Snapshot(project), ProjectStore.Snapshot(ProjectStore.Restore(opened.GetProperty("project").GetRawText())));

        // Saved through the session to another file, it opens again unchanged.
        var copy = Path.Combine(host.Root, "copy", "tour.json");
        // This saves the open project through the session to a new path under a "copy" folder.
        await host.CallAsync(ResourceStrings.LoadString422(), PathArg(copy));
        var reopened = await host.CallAsync(ResourceStrings.LoadString421(), PathArg(copy));
        Assert.Equal(copy, reopened.GetProperty("projectFile").GetString());
        Assert.Equal(ProjectStore.Snapshot(project), ProjectStore.Snapshot(ProjectStore.Restore(reopened.GetProperty("project").GetRawText())));

        // The newest of the files saved or opened comes first in the recent projects.
        var recent = await host.CallAsync(ResourceStrings.LoadString419());
        // The list holds exactly two entries, newest first. The copy, which was both saved and
        // opened, appears only once.
        Assert.Equal([copy, file], recent.EnumerateArray().Select(item => item.GetProperty("path").GetString()));
    }

    [Fact]
    public async Task UndoAndRedoStepThroughAnImportAndKeepWhereTheProjectSaves()
    {
        await using var host = await HostHarness.StartAsync();
        var file = Path.Combine(host.Root, "empty.json");
        await host.OpenAsync(new TourProject(), file);
        // Importing a panorama makes two history steps, one adding the scene and one adding its
        // tiles, which the two-step loops below rely on.
        var imported = await host.CallAsync(ResourceStrings.LoadString432(),
            new Dictionary<string, object?> { [ResourceStrings.LoadString79()] = new[] { Panorama(host.Root) } });
        Assert.True(imported.GetProperty("dirty").GetBoolean());

        JsonElement state = default;
        // Two undos go back to the empty project as opened. That state is clean again, has no undo
        // left and keeps the file it was opened from.
        for (var step = 0; step < 2; step++) state = await host.CallAsync(ResourceStrings.LoadString423());
        Assert.Equal(0, state.GetProperty("project").GetProperty("Scenes").GetArrayLength());
        Assert.False(state.GetProperty("dirty").GetBoolean());
        Assert.False(state.GetProperty("hasUndo").GetBoolean());
        Assert.Equal(file, state.GetProperty("projectFile").GetString());

        // Two redos restore the same scene Id with its tiles, and leave nothing to redo.
        for (var step = 0; step < 2; step++) state = await host.CallAsync(ResourceStrings.LoadString424());
        Assert.False(state.GetProperty("hasRedo").GetBoolean());
        Assert.Equal(imported.GetProperty("project").GetProperty("Scenes")[0].GetProperty("Id").GetString(),
            state.GetProperty("project").GetProperty("Scenes")[0].GetProperty("Id").GetString());
        Assert.NotEqual("", state.GetProperty("project").GetProperty("Scenes")[0].GetProperty("PanoramaTileFolder").GetString());
        Assert.Equal(file, state.GetProperty("projectFile").GetString());
    }

    [Fact]
    public async Task OpenOfAnInvalidFileLeavesTheOpenProjectUntouched()
    {
        await using var host = await HostHarness.StartAsync();
        var file = Path.Combine(host.Root, "tour.json");
        var before = await host.OpenAsync(DefaultsProject(host.Root), file);

        var bad = DefaultsProject(host.Root);
        // Giving two elements the same Id makes the project invalid for opening.
        bad.Scenes[0].Elements[1].Id = bad.Scenes[0].Elements[0].Id;
        var badFile = Path.Combine(host.Root, "bad.json");
        // The bad project is written with ProjectStore.Save directly, so only the failed open goes
        // through the session.
        ProjectStore.Save(bad, badFile);
        await Assert.ThrowsAsync<HostError>(() => host.CallAsync(ResourceStrings.LoadString421(), PathArg(badFile)));

        var after = await host.CallAsync(ResourceStrings.LoadString277());
        Assert.Equal(file, after.GetProperty("projectFile").GetString());
        // The version string and the raw project JSON are unchanged, so the failed open replaced
        // nothing.
        Assert.Equal(before.GetProperty("projectVersion").GetString(), after.GetProperty("projectVersion").GetString());
        Assert.Equal(before.GetProperty("project").GetRawText(), after.GetProperty("project").GetRawText());
        // A failed open does not add an entry to the recent projects.
        Assert.Single((await host.CallAsync(ResourceStrings.LoadString419())).EnumerateArray());
    }

    [Fact]
    public async Task PackageHoldsTheProjectAndItsFilesAndOpensUnpacked()
    {
        await using var host = await HostHarness.StartAsync();
        var file = Path.Combine(host.Root, "tour.json");
        var project = DefaultsProject(host.Root);
        // Creating tiles/l1 and taking its parent yields the tile root, with one level folder
        // holding a single face file.
        var tiles = Directory.CreateDirectory(Path.Combine(host.Root, "tiles", "l1")).Parent!.FullName;
        File.WriteAllText(Path.Combine(tiles, "l1", "f.jpg"), "tile");
        project.Scenes[0].PanoramaTileFolder = tiles;
        // Using the panorama file as the cover too checks that two fields naming one file stay
        // equal after packing.
        project.Scenes[0].CoverImagePath = project.Scenes[0].PanoramaPath;
        await host.OpenAsync(project, file);

        var package = Path.Combine(host.Root, "out", "tour.zip");
        var result = await host.CallAsync(ResourceStrings.LoadString426(), new Dictionary<string, object?> { [ResourceStrings.LoadString289()] = package });
        Assert.Equal(package, result.GetProperty("path").GetString());

        var unpacked = Path.Combine(host.Root, "unpacked");
        ZipFile.ExtractToDirectory(package, unpacked);
        var packedFile = Path.Combine(unpacked, "project.json");
        var packed = ProjectStore.Restore(File.ReadAllText(packedFile)).Scenes[0];
        // Inside the package, the panorama path is stored relative instead of as an absolute path.
        Assert.False(Path.IsPathRooted(packed.PanoramaPath));
        Assert.Equal(packed.PanoramaPath, packed.CoverImagePath);

        // Opening the project.json from the extracted package resolves its relative paths against
        // the unpacked folder.
        var opened = ProjectStore.Restore((await host.CallAsync(ResourceStrings.LoadString421(), PathArg(packedFile))).GetProperty("project").GetRawText()).Scenes[0];
        Assert.Equal(File.ReadAllBytes(project.Scenes[0].PanoramaPath), File.ReadAllBytes(opened.PanoramaPath));
        Assert.Equal("tile", File.ReadAllText(Path.Combine(opened.PanoramaTileFolder, "l1", "f.jpg")));
        // The tile folder now lies under the unpacked folder, not under the original tiles path.
        Assert.StartsWith(unpacked, opened.PanoramaTileFolder);
        Assert.Equal(ResourceStrings.LoadString42(), (await host.CallAsync(ResourceStrings.LoadString277())).GetProperty("editingMessage").GetString());
    }
}
