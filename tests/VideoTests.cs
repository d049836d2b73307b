/*
 * Checks the host's video export against media generated with ffmpeg, and reads the results back
 * with ffprobe and SkiaSharp. OpenAsync writes a grey panorama, a clip, a photo and a GIF, then
 * opens a project whose scenes each use all of them. ExportArgs turns that project into export
 * arguments that choose every supported element. The tests cover export options, an unlicensed
 * export, cancellation, GIF duration and reading the download checksum.
 */
using System.Diagnostics;
using System.Net;
using System.Text.Json;
using App.Resources;
using GarreZa.Models;
using GarreZa.Services;
using SkiaSharp;
using Xunit;

namespace Dorralor.Tests;

public class VideoTests
{
    /// <summary>Runs a tool (ffmpeg by default) and returns its standard output.</summary>
    private static string Run(string arguments, string tool = "ffmpeg")
    {
        // ffmpeg also gets -y so it overwrites existing outputs; every tool runs with -v error, so
        // only errors reach standard error.
        var start = new ProcessStartInfo(tool, (tool == "ffmpeg" ? "-v error -y " : "-v error ") + arguments) { RedirectStandardOutput = true, RedirectStandardError = true };
        using var process = Process.Start(start)!;
        // Standard output is read asynchronously while standard error is read to the end. Reading
        // both synchronously could block if the other pipe's buffer filled.
        var output = process.StandardOutput.ReadToEndAsync();
        var error = process.StandardError.ReadToEnd();
        process.WaitForExit();
        // A non-zero exit fails the test, with the tool's error text as the message.
        Assert.True(process.ExitCode == 0, error);
        return output.Result;
    }

    /// <summary>
    /// Returns the four corners of a box 2×size wide and size high, centred on (ath, atv), starting
    /// at (ath−size, atv−size/2) and going clockwise. With the default 12 the box spans ath±12 and
    /// atv±6.
    /// </summary>
    private static List<PagePoint> Corners(double ath, double atv, double size = 12) =>
    [
        new() { Ath = ath - size, Atv = atv - size / 2 }, new() { Ath = ath + size, Atv = atv - size / 2 },
        new() { Ath = ath + size, Atv = atv + size / 2 }, new() { Ath = ath - size, Atv = atv + size / 2 }
    ];

    /// <summary>
    /// Saves and opens a project whose scenes each hold an image with a caption, a video (2 s)
    /// with subtitles, a text, a web page, a GIF image and a hotspot icon over a plain grey
    /// panorama; returns the media folder.
    /// </summary>
    private static async Task<(TourProject Project, string Media)> OpenAsync(HostHarness host, int scenes = 1)
    {
        var media = Directory.CreateDirectory(Path.Combine(host.Root, "media")).FullName;
        // Each ffmpeg input is generated from lavfi sources, so the tests need no media files of
        // their own.
        Run($"-f lavfi -i color=c=gray:s=2048x1024 -frames:v 1 {media}/pano.jpg");
        // The clip is 2 seconds of H.264 video with AAC sound. That 2 seconds is the duration the
        // options test expects to be probed.
        Run($"-f lavfi -i testsrc=s=320x180:d=2:r=25 -f lavfi -i sine=d=2 -c:v libx264 -pix_fmt yuv420p -c:a aac -shortest {media}/clip.mp4");
        Run($"-f lavfi -i testsrc2=s=320x180 -frames:v 1 {media}/photo.png");
        Run($"-f lavfi -i testsrc=s=64x64:d=1:r=10 {media}/spin.gif");
        var project = new TourProject { Name = "video" };
        for (var index = 0; index < scenes; index++)
            project.Scenes.Add(new TourScene
            {
                Name = "场景" + index, PanoramaPath = $"{media}/pano.jpg",
                PageElements =
                {
                    new() { Name = "图片", Kind = PageElementKind.Image, Source = $"{media}/photo.png", ImageText = "图片说明", Corners = Corners(-30, 0) },
                    new() { Name = "视频", Kind = PageElementKind.Video, Source = $"{media}/clip.mp4", PlaySound = true, Corners = Corners(0, 0), Subtitles = { new() { StartSeconds = .2, EndSeconds = 1, Text = "字幕" } } },
                    new() { Name = "文字", Kind = PageElementKind.Text, Text = "你好\nHello", FontSize = 40, Corners = Corners(30, 0) },
                    new() { Name = "网页", Kind = PageElementKind.Web, Source = "https://example.invalid/" },
                    new() { Name = "动图", Kind = PageElementKind.Image, Source = $"{media}/spin.gif", Corners = Corners(60, 0) }
                },
                Elements = { new() { Name = "热点", IconPath = Path.Combine(AppContext.BaseDirectory, "resources", "icons", "dot.png"), IconWidth = 64, Ath = 0, Atv = 30 } }
            });
        await host.OpenAsync(project, Path.Combine(host.Root, "video.json"));
        return (project, media);
    }

    /// <summary>
    /// Export arguments use a width of 1024 at 25 fps, with one uniform duration for every scene.
    /// Each scene's element list keeps only the choices VideoExporter marks as supported.
    /// </summary>
    private static Dictionary<string, object?> ExportArgs(TourProject project, string output, double duration) => new()
    {
        [ResourceStrings.LoadString289()] = output,
        [ResourceStrings.LoadString379()] = true,
        [ResourceStrings.LoadString115()] = new VideoExportSettings
        {
            Width = 1024, FrameRate = 25, UniformDuration = true, Duration = duration,
            Scenes = project.Scenes.Select(scene => new VideoSceneSettings { SceneId = scene.Id, ElementIds = VideoExporter.Choices(scene).Where(choice => choice.Supported).Select(choice => choice.Id).ToList() }).ToList()
        }
    };

    [Fact]
    public async Task VideoOptionsFindTheEncoderProbeDurationsAndListChoicesAndWarnings()
    {
        await using var host = await HostHarness.StartAsync();
        // Two identical scenes let the test check that warnings are not repeated per scene.
        await OpenAsync(host, 2);
        var options = await host.CallAsync(ResourceStrings.LoadString429());
        Assert.Equal("ffmpeg", Path.GetFileName(options.GetProperty("encoder").GetString()));
        Assert.True(options.GetProperty("ready").GetBoolean());
        Assert.True(options.GetProperty("hasMediaDuration").GetBoolean());
        var scene = options.GetProperty("scenes")[0];
        Assert.Equal(2, scene.GetProperty("duration").GetDouble());
        var choices = scene.GetProperty("elements").EnumerateArray().ToDictionary(choice => choice.GetProperty("Name").GetString()!, choice => choice.GetProperty("Supported").GetBoolean());
        // Only the web page element is unsupported. The hotspot is listed under its own name with
        // a parenthesised suffix.
        Assert.Equal(new Dictionary<string, bool> { ["图片"] = true, ["视频"] = true, ["文字"] = true, ["网页"] = false, ["动图"] = true, ["热点（热点）"] = true }, choices);
        var warnings = options.GetProperty("warnings").EnumerateArray().Select(item => item.GetString()).ToArray();
        // Both scenes hold hotspots, a web page and a looping video: each is named once.
        Assert.Equal(3, warnings.Length);
        Assert.Contains(warnings, warning => warning!.Contains("网页"));
    }

    [Fact]
    public async Task UnlicensedVideoExportIsWatermarkedSphericalAndRefusesMoreThanOneScene()
    {
        await using var host = await HostHarness.StartAsync();
        var (project, media) = await OpenAsync(host);
        var output = Path.Combine(host.Root, "out", "tour.mp4");
        var arguments = ExportArgs(project, output, 1);
        // Without this argument the export is refused before anything is written.
        arguments.Remove(ResourceStrings.LoadString379());
        await Assert.ThrowsAsync<HostError>(() => host.CallAsync(ResourceStrings.LoadString430(), arguments));

        var result = await host.CallAsync(ResourceStrings.LoadString430(), ExportArgs(project, output, 1));
        Assert.False(result.GetProperty("licensed").GetBoolean());
        using var probe = JsonDocument.Parse(Run($"-show_streams -show_format -of json {output}", "ffprobe"));
        var streams = probe.RootElement.GetProperty("streams");
        Assert.Equal(["h264", "aac"], streams.EnumerateArray().Select(stream => stream.GetProperty("codec_name").GetString()));
        // A width of 1024 with the 2:1 panorama gives a 1024x512 video.
        Assert.Equal((1024, 512), (streams[0].GetProperty("width").GetInt32(), streams[0].GetProperty("height").GetInt32()));
        // The duration matches 1 second to 2 decimal places.
        Assert.Equal(1, double.Parse(streams[0].GetProperty("duration").GetString()!), 2);
        Assert.Equal("Spherical Mapping", streams[0].GetProperty("side_data_list")[0].GetProperty("side_data_type").GetString());
        // The output folder holds only the finished MP4.
        Assert.Single(Directory.GetFileSystemEntries(Path.GetDirectoryName(output)!));

        // The grey panorama has no light pixels of its own above the elements; the watermark has.
        Run($"-i {output} -frames:v 1 {media}/frame.png");
        using var frame = SKBitmap.Decode($"{media}/frame.png");
        // Each index over the top 128 rows of the 1024-wide frame maps to column index % 1024 and
        // row index / 1024.
        Assert.Contains(Enumerable.Range(0, 1024 * 128), index => frame.GetPixel(index % 1024, index / 1024).Red > 200);

        // A new project is started before the two-scene one is opened.
        await host.CallAsync(ResourceStrings.LoadString420());
        var (two, _) = await OpenAsync(host, 2);
        // Two scenes are refused without a licence, and no file is created.
        await Assert.ThrowsAsync<HostError>(() => host.CallAsync(ResourceStrings.LoadString430(), ExportArgs(two, Path.Combine(host.Root, "two.mp4"), 1)));
        Assert.False(File.Exists(Path.Combine(host.Root, "two.mp4")));
    }

    [Fact]
    public async Task CancelStopsARunningExportAndLeavesNothingBehind()
    {
        await using var host = await HostHarness.StartAsync();
        var (project, _) = await OpenAsync(host);
        var folder = Path.Combine(host.Root, "out");
        // A 600-second export keeps ffmpeg busy long enough for the cancel call to catch it
        // running.
        var export = host.CallAsync(ResourceStrings.LoadString430(), ExportArgs(project, Path.Combine(folder, "long.mp4"), 600));
        // Waits for ffmpeg to report encoding progress past the start of the scene.
        for (var deadline = DateTime.UtcNow.AddMinutes(1); !host.Notifications.Any(item => item.Params.TryGetProperty("percent", out var percent) && percent.ValueKind == JsonValueKind.Number && percent.GetDouble() > 5); await Task.Delay(100))
            Assert.True(DateTime.UtcNow < deadline && !export.IsCompleted);
        Assert.True((await host.CallAsync(ResourceStrings.LoadString408())).GetProperty("cancelled").GetBoolean());
        // The cancelled export ends with an error.
        await Assert.ThrowsAsync<HostError>(() => export);
        // The output folder is left with no files in it.
        Assert.Empty(Directory.GetFileSystemEntries(folder));
    }

    [Fact]
    public async Task GifDurationSumsTheFrameDurations()
    {
        await using var host = await HostHarness.StartAsync();
        var gif = Path.Combine(host.Root, "anim.gif");
        // At 10 frames per second, 1.5 seconds is 15 frames of 0.1 seconds each, which sum to 1.5.
        Run($"-f lavfi -i testsrc=s=32x32:d=1.5:r=10 {gif}");
        Assert.Equal(1.5, (await host.CallAsync(ResourceStrings.LoadString416(), new Dictionary<string, object?> { [ResourceStrings.LoadString362()] = gif })).GetDouble(), 3);
        // A missing file is refused rather than given a duration.
        await Assert.ThrowsAsync<HostError>(() => host.CallAsync(ResourceStrings.LoadString416(), new Dictionary<string, object?> { [ResourceStrings.LoadString362()] = Path.Combine(host.Root, "missing.gif") }));
    }

    [Fact]
    public async Task FfmpegDownloadCheckUsesTheHashOfTheChecksumLine()
    {
        var hash = new string('a', 64);
        // The body has the checksum-file form: the hash, two spaces, then the file name.
        using var client = new HttpClient(new ChecksumHandler(hash + "  ffmpeg.zip\n"));
        using var response = await client.GetAsync("https://downloads.invalid/ffmpeg.zip");
        // Only the hash field before the spaces is returned.
        Assert.Equal(hash, await FfmpegInstaller.ReadExpectedHashAsync(client, response));
    }

    private sealed class ChecksumHandler(string body) : HttpMessageHandler
    {
        /// <summary>
        /// Every request gets the same checksum body. RequestMessage is set so each response
        /// carries the request it answers.
        /// </summary>
        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken token) =>
            Task.FromResult(new HttpResponseMessage(HttpStatusCode.OK) { RequestMessage = request, Content = new StringContent(body) });
    }
}
