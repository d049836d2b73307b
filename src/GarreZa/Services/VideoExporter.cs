/*
 * Turns a tour project of 2:1 panorama scenes into one 360° MP4 by running external ffmpeg and
 * ffprobe processes. The public helpers prepare and check export settings: element choices,
 * languages, warnings, default durations and validation. ExportAsync runs the checks, guards the
 * destination, redeems the permit, then renders each scene through ExportSceneAsync into a
 * per-export temporary directory. It then concatenates the segments and injects spherical
 * metadata. ExportSceneAsync builds an ffmpeg input list and a filter script that layers the
 * selected elements onto the panorama and mixes audio, and every tool call goes through RunAsync.
 */
using System.Diagnostics;
using System.Text.Json;
using GarreZa.Models;

namespace GarreZa.Services;

using Strings = Localized.Strings;

/// <summary>
/// Every member is static; per-export state lives only in locals and in the temporary directory
/// that ExportAsync creates and deletes.
/// </summary>
public static class VideoExporter
{
    /// <summary>
    /// User-facing summary of the video's limits; PresentationWarnings produces matching per-scene
    /// messages for the content a given project actually uses.
    /// </summary>
    public const string Notice = "360° 视频可在支持的播放器中转头观看，但不能点击热点、数字人或网页。视频和数字人从头自动循环播放，场景结束即截断。按场景顺序直接切换，不包含自动漫游或行走过渡。数字人按初始视角及编辑预览比例固定在球面上。热点仅显示图标；网页、3D 模型、天气、遮罩与沙盘暂不合成。";
    /// <summary>
    /// One entry per ffprobe stream. Width and Height are 0 when the stream has none, and Duration
    /// falls back to the container duration, then to 0.
    /// </summary>
    private sealed record ProbedStream(string Type, int Width, int Height, double Duration);
    /// <summary>
    /// Formats numbers with the invariant culture so filter text uses a dot as decimal separator
    /// whatever the machine's locale; the digit pattern comes from Strings.
    /// </summary>
    private static string F(double value) => value.ToString(Strings.FilterNumberFormat(), System.Globalization.CultureInfo.InvariantCulture);
    /// <summary>
    /// Page elements come first, then hotspots. Web pages, input prompts and models are never
    /// supported; a hotspot is supported only with no polygon and IsIconMissing false.
    /// </summary>
    public static VideoElementChoice[] Choices(TourScene scene) =>
        scene.PageElements.Select(element => new VideoElementChoice(element.Id, element.Name,
            element.Kind is not (PageElementKind.Web or PageElementKind.InteractiveInput) && !element.IsModel,
            element.Kind == PageElementKind.InteractiveInput ? "输入提示" : element.Kind == PageElementKind.Web || element.IsModel ? "网页/模型" : "")).Concat(
        scene.Elements.Select(element => new VideoElementChoice(element.Id, element.Name + "（热点）", element.Polygon.Count == 0 && !IsIconMissing(element),
            element.Polygon.Count > 0 ? "无图标" : IsIconMissing(element) ? "图标缺失" : "并入图标"))).ToArray();
    /// <summary>
    /// The default language is placed first and Distinct keeps first occurrences, so it stays at
    /// index 0 even when elements also list it; later languages follow scene and element order,
    /// compared as exact strings.
    /// </summary>
    public static string[] Languages(TourProject project)
        => new[] { project.DefaultLanguage }.Concat(project.Scenes.SelectMany(scene => scene.PageElements.SelectMany(element => element.Languages)
            .Concat(scene.Elements.SelectMany(element => element.Languages))).Select(item => item.Language))
            .Distinct().ToArray();
    /// <summary>
    /// True only when a path is set and no file exists there. A blank path counts as not missing,
    /// so such a hotspot is offered as supported and later becomes a text placeholder in
    /// ExportSceneAsync.
    /// </summary>
    private static bool IsIconMissing(SceneElement element) => !string.IsNullOrWhiteSpace(element.IconPath) && !File.Exists(element.IconPath);
    /// <summary>
    /// One warning per kind of content that the video cannot show, in scene order, each named once.
    /// </summary>
    public static string[] PresentationWarnings(TourProject project) => project.Scenes.SelectMany(scene => new[]
    {
        scene.Elements.Count > 0 || scene.PageElements.Any(element => element.Interactions.Count > 0) ? "视频中不能点击热点、数字人或网页，热点仅显示图标。" : null,
        scene.Elements.Any(element => element.Polygon.Count > 0) ? "多边形热点没有图标，不会合成到视频。" : null,
        scene.Elements.Any(IsIconMissing) ? "图标缺失的热点将被跳过。" : null,
        scene.PageElements.Any(element => element.Kind == PageElementKind.Web || element.IsModel) ? "网页和 3D 模型暂不合成。" : null,
        scene.PageElements.Any(element => element.Kind == PageElementKind.InteractiveInput) ? "输入提示不会合成到视频。" : null,
        scene.PageElements.Any(element => element.IsVideo || element.IsGif) ? "视频和数字人从头自动循环播放，场景结束即截断。" : null,
        scene.PageElements.Any(element => element.Kind == PageElementKind.DigitalHuman) ? "数字人按初始视角及编辑预览比例固定在球面上。" : null,
        scene.AutoRoam || project.GuideSteps.Count > 0 ? "不包含自动漫游。" : null,
        scene.TransitionSeconds > 0 ? "按场景顺序直接切换，不包含过渡。" : null,
        scene.Effects.Particles != ParticlePreset.Legacy ? "天气效果暂不合成。" : null,
        !string.IsNullOrWhiteSpace(scene.SkyMask.ImagePath) || !string.IsNullOrWhiteSpace(scene.GroundMask.ImagePath) ? "遮罩暂不合成。" : null,
        !string.IsNullOrWhiteSpace(scene.SandTable.ImagePath) ? "沙盘暂不合成。" : null,
    }).OfType<string>().Distinct().ToArray();
    /// <summary>
    /// A scene's default length is its longest video or GIF page element, rounded up to whole
    /// milliseconds and clamped to 0.1–3600 s; a scene without a measurable one gets 10 s.
    /// Per-element failures become warnings rather than exceptions.
    /// </summary>
    public static async Task<VideoDurationDefaults> ReadDefaultDurationsAsync(TourProject project, string? encoderPath = null, CancellationToken token = default)
    {
        var encoder = string.IsNullOrWhiteSpace(encoderPath) ? FindEncoder() : encoderPath;
        // ffprobe is expected in the same folder as the encoder; with no encoder found the
        // directory part is empty and only the bare file name is checked.
        var ffprobe = Path.Combine(Path.GetDirectoryName(encoder) ?? "", OperatingSystem.IsWindows() ? "ffprobe.exe" : "ffprobe");
        var durations = new Dictionary<string, double>();
        var warnings = new List<string>();
        var hasMediaDuration = false;
        // Keyed by source path, so a file used by several elements or scenes is probed once;
        // failures are not cached and produce a warning for each element that uses the file.
        var ffprobeCache = new Dictionary<string, double>();
        foreach (var scene in project.Scenes)
        {
            var sceneDuration = 0d;
            foreach (var element in scene.PageElements.Where(item => item.IsVideo || item.IsGif))
            {
                try
                {
                    // Both throws land in the catch below and become warnings naming the scene and
                    // element.
                    if (!File.Exists(ffprobe)) throw new IOException("缺少 ffprobe，无法检测视频或数字人时长。"); if (!File.Exists(element.Source)) throw new IOException("源文件不存在。");
                    if (!ffprobeCache.TryGetValue(element.Source, out var elementDuration))
                    {
                        using var probe = JsonDocument.Parse(await RunAsync(ffprobe, new[] { "-v", Strings.ErrorLogLevel(), "-print_format", "json", "-show_format", "-show_streams", element.Source }, token));
                        // Takes the longest video stream; DefaultIfEmpty keeps Max from throwing
                        // when the file has no video stream.
                        elementDuration = probe.RootElement.GetProperty("streams").EnumerateArray()
                            .Where(stream => stream.TryGetProperty("codec_type", out var item) && item.GetString() == "video")
                            .Select(ReadDurationProperty).DefaultIfEmpty(0d).Max();
                        // Falls back to the container duration when no video stream reports a
                        // positive one.
                        if (elementDuration <= 0 && probe.RootElement.TryGetProperty("format", out var format))
                            elementDuration = ReadDurationProperty(format);
                        if (elementDuration <= 0) throw new IOException("媒体未提供有效时长。");
                        ffprobeCache[element.Source] = elementDuration;
                    }
                    sceneDuration = Math.Max(sceneDuration, elementDuration);
                }
                catch (Exception ex) when (ex is IOException or InvalidOperationException or JsonException or System.ComponentModel.Win32Exception) { warnings.Add($"{scene.Name}{Strings.SceneElementSeparator()}{element.Name}：{ex.Message}"); }
            }
            // Set once any scene measured a positive length, letting callers tell measured
            // defaults from all-10-second ones.
            if (sceneDuration > 0) hasMediaDuration = true;
            // Over an hour only warns here; the clamp on the next step does the capping.
            if (sceneDuration > 3600) warnings.Add(scene.Name + Strings.DurationCappedAt3600Seconds());
            // Example: 12.3451 s becomes Ceiling(12345.1) / 1000 = 12.346 s; 5000 s becomes 3600
            // s.
            durations[scene.Id] = sceneDuration > 0 ? Math.Clamp(Math.Ceiling(sceneDuration * 1000) / 1000, .1, 3600) : 10;
        }
        return new VideoDurationDefaults(durations, hasMediaDuration, warnings.ToArray());
    }
    /// <summary>
    /// Tries the installer directory, two folders under the app base directory, two folders from
    /// Strings, then every PATH entry with surrounding quotes trimmed. The first candidate
    /// FfmpegInstaller.IsReady accepts wins; an empty string means none was found.
    /// </summary>
    public static string FindEncoder()
    {
        var name = OperatingSystem.IsWindows() ? "ffmpeg.exe" : "ffmpeg";
        return new[] { FfmpegInstaller.InstallDirectory, Path.Combine(AppContext.BaseDirectory, "video"), Path.Combine(AppContext.BaseDirectory, "Resources", "video"), Strings.HomebrewBinFolder(), Strings.LocalBinFolder() }
            .Concat((Environment.GetEnvironmentVariable("PATH") ?? "").Split(Path.PathSeparator))
            .Where(path => !string.IsNullOrWhiteSpace(path)).Select(path => Path.Combine(path.Trim('"'), name)).FirstOrDefault(FfmpegInstaller.IsReady) ?? "";
    }
    /// <summary>
    /// Throws ArgumentException at the first broken rule; ExportAsync calls it again, so settings
    /// edited after an earlier check are still rechecked.
    /// </summary>
    public static void Validate(TourProject project, VideoExportSettings settings)
    {
        if (project.Scenes.Count == 0) throw new ArgumentException("当前项目没有全景场景。");
        if (project.Scenes.Any(scene => scene.Is3D)) throw new ArgumentException("导出视频暂不支持 3D 场景，请先移除 3D 场景。");
        // Height is derived later as Width / 2, so each allowed width yields a 2:1 frame, e.g.
        // 3840 × 1920.
        if (settings.Width is not (1024 or 1920 or 2048 or 3840 or 4096) || settings.FrameRate is not (25 or 30)) throw new ArgumentException("请选择支持的视频画质和帧率。");
        // Equal counts plus distinct IDs equal to the scene count rule out duplicates; with the
        // per-scene lookup below also succeeding, settings and scenes match one to one.
        if (settings.Scenes.Count != project.Scenes.Count || settings.Scenes.Select(item => item.SceneId).Distinct().Count() != project.Scenes.Count) throw new ArgumentException("视频导出场景设置与当前项目不一致，请重新生成默认设置。");
        foreach (var scene in project.Scenes)
        {
            var sceneSettings = settings.Scenes.SingleOrDefault(item => item.SceneId == scene.Id) ?? throw new ArgumentException(Strings.SettingsMissingScene());
            // UniformDuration overrides every per-scene value, so only the shared Duration is
            // checked in that case.
            var duration = settings.UniformDuration ? settings.Duration : sceneSettings.Duration;
            // NaN and infinities fail the IsFinite test, since range comparisons alone let NaN
            // through.
            if (double.IsFinite(duration) is false || duration < .1 || duration > 3600) throw new ArgumentException("每个场景的视频时长必须在 0.1-3600 秒之间。");
            var choices = Choices(scene);
            // An ID passes if Choices marks it supported, or if it is a hotspot for which IsIconMissing
            // holds. Those hotspots are later skipped with a notice.
            bool unsupported(string id) => !choices.Any(item => item.Id == id && item.Supported) && !scene.Elements.Any(item => item.Id == id && IsIconMissing(item));
            if (sceneSettings.ElementIds.Any(unsupported)) throw new ArgumentException(Strings.ElementNotSupportedInVideo());
        }
    }
    /// <summary>
    /// Order matters: integrity and permit checks, validation, destination guards, tool lookup,
    /// permit redemption, then rendering. Detailed progress runs 5–95 % across scenes weighted by
    /// output seconds, 97 % while concatenating and 100 % at the end.
    /// </summary>
    public static async Task ExportAsync(TourProject project, string destination, VideoExportSettings settings, ExportPermit? permit = null, IProgress<string>? progress = null, CancellationToken token = default, bool overwrite = false, IProgress<VideoExportProgress>? detailedProgress = null)
    {
        ReleaseIntegrity.RequireValid();
        // A single-scene project may export without a permit; it then counts as not purchased and
        // its panorama is watermarked.
        if (project.Scenes.Count > 1 && permit == null) throw new InvalidOperationException("视频导出作业的商业授权已失效，请重新执行导出。");
        Validate(project, settings);
        // Normalised first so the extension check and the path comparison in the scan below see
        // the same absolute form.
        destination = Path.GetFullPath(destination);
        if (!Path.GetExtension(destination).Equals(".mp4", StringComparison.OrdinalIgnoreCase)) throw new ArgumentException("请选择 .mp4 视频路径。");
        // Serialises the project and walks every JSON string; any fully qualified path equal to
        // the destination, case-insensitively on Windows, stops the export before a referenced
        // source file could be overwritten.
        using (var document = JsonDocument.Parse(ProjectStore.Snapshot(project)))
        {
            bool contains(JsonElement element) => element.ValueKind switch
            {
                JsonValueKind.Object => element.EnumerateObject().Any(item => contains(item.Value)),
                JsonValueKind.Array => element.EnumerateArray().Any(contains),
                JsonValueKind.String when element.GetString() is { } path => Path.IsPathFullyQualified(path) && string.Equals(Path.GetFullPath(path), destination, OperatingSystem.IsWindows() ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal),
                _ => false,
            };
            if (contains(document.RootElement)) throw new IOException("不能将源项目或工程文件引用文件直接覆盖为视频。");
        }
        // Refuses an existing file unless the caller explicitly allows overwriting; the final move
        // reuses the same flag.
        if (File.Exists(destination) && !overwrite) throw new IOException("视频 MP4 已存在；请重新选择视频文件名，或确认原视频可以被替换。");
        var ffmpeg = string.IsNullOrWhiteSpace(settings.EncoderPath) ? FindEncoder() : settings.EncoderPath;
        if (!File.Exists(ffmpeg)) throw new FileNotFoundException("当前操作系统没有可用的 ffmpeg 视频编码器，无法把工程转换为 H.264/AAC MP4；请重新运行应用自带的 ffmpeg 安装步骤。");
        // ffprobe must sit beside the chosen ffmpeg; both are checked before the permit is
        // redeemed.
        var ffprobe = Path.Combine(Path.GetDirectoryName(ffmpeg)!, OperatingSystem.IsWindows() ? "ffprobe.exe" : "ffprobe");
        if (!File.Exists(ffprobe)) throw new FileNotFoundException("缺少 ffprobe，无法检测 Live 照片视频尺寸，也无法检测背景音乐或视频/数字人音轨。请重新安装带 ffprobe 的应用视频模块。");
        var purchased = permit != null;
        // Redemption is attempted only after all validation and tool checks have passed.
        if (purchased && !permit!.TryRedeem(project, destination)) throw new InvalidOperationException("你的购买记录与当前视频作业不匹配，请返回购买页面重新支付后继续导出。");
        var destinationDirectory = Path.GetDirectoryName(destination)!; Directory.CreateDirectory(destinationDirectory);
        // Created inside the destination's own directory, so the finished file is moved within
        // that directory rather than copied from elsewhere.
        var temporary = Path.Combine(destinationDirectory, ".dorralor-export-" + Guid.NewGuid().ToString(Strings.CompactGuidFormat()));
        Directory.CreateDirectory(temporary);
        try
        {
            // Each duration is at least 0.1 s after Validate, so the total is positive and safe to
            // divide by in the progress formulas.
            var totalOutput = project.Scenes.Sum(scene => settings.UniformDuration ? settings.Duration : settings.Scenes.Single(item => item.SceneId == scene.Id).Duration);
            var completedOutput = 0d;
            for (var sceneIndex = 0; sceneIndex < project.Scenes.Count; sceneIndex++)
            {
                token.ThrowIfCancellationRequested();
                var scene = project.Scenes[sceneIndex];
                progress?.Report($"{Strings.RenderingScene()}{sceneIndex + 1}/{project.Scenes.Count}：{scene.Name}");
                detailedProgress?.Report(new VideoExportProgress($"正在渲染场景 {sceneIndex + 1}/{project.Scenes.Count}：{scene.Name}", 5 + 90 * completedOutput / totalOutput, "复制素材并混音"));
                var sceneSettings = settings.Scenes.Single(item => item.SceneId == scene.Id);
                var sceneDuration = settings.UniformDuration ? settings.Duration : sceneSettings.Duration;
                // Rounds the length to whole frames: 10.01 s at 30 fps gives 300.3, rounded to 300
                // frames, so 10 s; 0.1 s at 25 fps gives 2.5, rounded up to 3 frames, so 0.12 s,
                // never zero.
                var sceneOutput = Math.Round(sceneDuration * settings.FrameRate, MidpointRounding.AwayFromZero) / settings.FrameRate;
                // Maps a scene's 0–100 percent into the overall 5–95 range; the clamp absorbs the
                // small gap between rounded and requested durations in totalOutput.
                await ExportSceneAsync(project, scene, sceneSettings, sceneOutput, settings, ffmpeg, ffprobe, temporary, sceneIndex, purchased, progress, token, value => detailedProgress?.Report(new VideoExportProgress($"正在渲染场景 {sceneIndex + 1}/{project.Scenes.Count}：{scene.Name}", Math.Clamp(5 + 90 * (completedOutput + sceneOutput * value / 100) / totalOutput, 5, 95), "复制素材并混音")));
                completedOutput += sceneOutput;
            }
            // One line per scene index in scene order, built from Strings pieces, for the concat
            // input read by InjectSphericalMetadataAsync.
            var list = Path.Combine(temporary, "concat.txt"); await File.WriteAllLinesAsync(list, Enumerable.Range(0, project.Scenes.Count).Select(index => $"{Strings.ConcatLinePrefix()}{index}{Strings.ConcatLineSuffix()}"), token);
            var output = Path.Combine(temporary, "final.mp4");
            progress?.Report("正在拼接 MP4…"); detailedProgress?.Report(new VideoExportProgress("正在从临时目录输出最终 MP4", 97, "整文件拷贝"));
            await InjectSphericalMetadataAsync(ffmpeg, list, output, token);
            // Checked once more before the move, so a cancelled export leaves the destination
            // untouched.
            token.ThrowIfCancellationRequested();
            File.Move(output, destination, overwrite);
            detailedProgress?.Report(new VideoExportProgress("应用已输出完成，正在刷新文件列表", 100, "完成"));
        }
        finally { try { Directory.Delete(temporary, true); } catch (IOException) { } catch (UnauthorizedAccessException) { } }
    }
    /// <summary>
    /// Runs ffmpeg over the concat list, mapping the first video and first audio stream with
    /// options assembled from Strings, then hands the written file to
    /// SphericalVideoMetadata.Inject; the file must exist before injection.
    /// </summary>
    internal static async Task InjectSphericalMetadataAsync(string encoderPath, string inputPath, string outputPath, CancellationToken token)
    {
        await RunAsync(encoderPath, new[] { Strings.NoStdinOption(), "-v", Strings.ErrorLogLevel(), Strings.FormatOption(), Strings.ConcatFormat(), Strings.SafeOption(), Strings.One(), "-i", inputPath, Strings.MapOption(), Strings.FirstVideoStream(), Strings.MapOption(), Strings.FirstAudioStream(), Strings.CodecOption(), Strings.CopyCodec(), Strings.OverwriteOption(), outputPath }, token);
        SphericalVideoMetadata.Inject(outputPath);
    }
    /// <summary>
    /// Renders one scene segment. seconds is the frame-rounded length, index keeps temporary file
    /// names unique per scene, and frameProgress receives 0–100. Input 0 is the panorama; every
    /// later input is added through addInput and referenced in the filter by its returned number.
    /// </summary>
    private static async Task ExportSceneAsync(TourProject project, TourScene scene, VideoSceneSettings sceneSettings, double seconds, VideoExportSettings settings, string ffmpeg, string ffprobe, string temporary, int index, bool purchased, IProgress<string>? progress, CancellationToken token, Action<double> frameProgress)
    {
        if (!File.Exists(scene.PanoramaPath)) throw new FileNotFoundException($"全景源文件丢失：{scene.Name}", scene.PanoramaPath);
        var panorama = (await ProbeStreamsAsync(ffprobe, scene.PanoramaPath, token)).FirstOrDefault(item => item.Type == "video");
        // Requires exactly 2:1: 8192 × 4096 passes, 8000 × 4096 fails, as does a file with no
        // video stream.
        if (panorama is null || panorama.Width != panorama.Height * 2) throw new InvalidOperationException(Strings.PanoramaMustBeEquirectangular() + scene.Name);
        var panoramaSource = scene.PanoramaPath;
        // Without a purchase the encoder reads a watermarked copy in the temporary directory
        // instead of the source panorama.
        if (!purchased)
        {
            panoramaSource = Path.Combine(temporary, $"{Strings.PanoramaFilePrefix()}{index}{Strings.JpgExtension()}");
            AppHost.WatermarkExporter.WatermarkImage(scene.PanoramaPath, panoramaSource);
        }
        // Global options come first and the panorama is input 0, which is why inputIndex starts at
        // 1.
        var inputs = new List<string> { Strings.NoStdinOption(), "-v", Strings.ErrorLogLevel(), Strings.StatsPeriodOption(), Strings.One(), Strings.LoopOption(), Strings.One(), "-framerate", settings.FrameRate.ToString(), "-i", panoramaSource };
        // The base chain scales the panorama to Width × Width / 2, e.g. 4096 × 2048.
        var filter = new List<string> { $"{Strings.PanoramaScaleFilter()}{settings.Width}{Strings.OptionSeparator()}{settings.Width / 2}{Strings.PanoramaStillLoop()}" };
        var picture = scene.Picture;
        // Adjustments are applied only when at least one value is non-zero, and the picture is
        // validated before any of its values reach the filter text.
        if (picture is not null && (picture.Exposure != 0 || picture.Highlights != 0 || picture.Shadows != 0 || picture.Sharpen != 0))
        {
            PresentationValidation.Validate(picture);
            // Exposure is a power of two: 1 gives 2, -1 gives 0.5. Shadows and highlights are
            // scaled by 0.25, so 0.4 becomes 0.1.
            var tone = $"{Strings.ToneCurveExposure()}{F(Math.Pow(2, picture.Exposure))}{Strings.ToneCurveShadows()}{F(picture.Shadows * .25)}{Strings.ToneCurveHighlights()}{F(picture.Highlights * .25)}{Strings.ToneCurveEnd()}";
            // Four weights of -s and one of 1 + 4s sum to 1, so flat areas keep their brightness;
            // s = 0.5 gives -0.5 around a centre of 3.
            var sharpen = picture.Sharpen; var kernel = $"{Strings.SharpenKernelStart()}{F(-sharpen)}{Strings.SharpenVerticalTerm()}{F(-sharpen)}{Strings.SharpenCentreTerm()}{F(1 + 4 * sharpen)}{Strings.SharpenCentreTerm()}{F(-sharpen)}{Strings.SharpenVerticalTerm()}{F(-sharpen)}{Strings.SharpenHorizontalTermEnd()}";
            // Replaces the base entry with the same scale followed by the tone curve and kernel,
            // each repeated three times across the Strings channel pieces.
            filter[0] = $"{Strings.PanoramaScaleFilter()}{settings.Width}{Strings.OptionSeparator()}{settings.Width / 2}{Strings.ToneCurveFilter()}{tone}{Strings.GreenChannel()}{tone}{Strings.BlueChannel()}{tone}{Strings.SharpenFilter()}{kernel}{Strings.GreenChannel()}{kernel}{Strings.BlueChannel()}{kernel}{Strings.AdjustedPanoramaStillLoop()}";
        }
        // Shared by the local functions below: inputIndex numbers ffmpeg inputs, elementIndex
        // numbers composited layers, and maxAudioDuration holds the longest non-background audio,
        // used for background ducking.
        var inputIndex = 1; var elementIndex = 0; var audioInputs = new List<string>(); var maxAudioDuration = 0d;
        // still wins over loop for non-GIF files. The returned number is the input's position in
        // ffmpeg order, taken before the counter is incremented.
        int addInput(string path, bool loop = false, bool still = false)
        {
            if (!File.Exists(path)) throw new FileNotFoundException(Strings.AssetFileNotFound() + path);
            // The GIF reader takes neither -loop nor -framerate, so a GIF still plays once.
            var gif = Path.GetExtension(path).Equals(Strings.GifExtension(), StringComparison.OrdinalIgnoreCase);
            if (still && !gif) inputs.AddRange(new[] { Strings.LoopOption(), Strings.One(), "-framerate", settings.FrameRate.ToString() });
            else if (loop) inputs.AddRange(new[] { Strings.StreamLoopOption(), Strings.LoopForever() });
            if (gif) inputs.AddRange(new[] { Strings.IgnoreLoopOption(), Strings.One() });
            inputs.AddRange(new[] { "-i", path });
            return inputIndex++;
        }
        // Throws when the source has no audio stream. A non-background track with volume above 0
        // raises maxAudioDuration: to the full scene when looping, otherwise to its longest audio
        // stream.
        async Task addAudioAsync(string source, bool loop, double volume, string label)
        {
            var streams = await ProbeStreamsAsync(ffprobe, source, token);
            if (!streams.Any(item => item.Type == "audio")) throw new InvalidOperationException(Strings.AudioFileHasNoTrack() + source);
            var audioInput = addInput(source, loop, false);
            if (label != "background" && volume > 0) maxAudioDuration = Math.Max(maxAudioDuration, loop ? seconds : streams.Where(item => item.Type == "audio").Select(item => item.Duration).DefaultIfEmpty(seconds).Max());
            // Background ducking uses maxAudioDuration as known at this call, so background music
            // must be added after every other track.
            var tail = label == "background" && maxAudioDuration > 0 ? Strings.BackgroundDuckingStart() + F(maxAudioDuration) + Strings.BackgroundDuckingEnd() : "";
            // Volume is clamped to 0–1 and the track padded or trimmed to the scene length, so all
            // mixed inputs end together.
            filter.Add($"{Strings.LabelOpen()}{audioInput}{Strings.AudioVolumeFilter()}{F(Math.Clamp(volume, 0, 1))}{tail}{Strings.PadAndTrimAudio()}{F(seconds)}{Strings.LabelOpen()}{label}{Strings.LabelClose()}");
            audioInputs.Add(Strings.LabelOpen() + label + Strings.LabelClose());
        }
        // Parses ffmpeg's progress lines: out_time_us is microseconds, so dividing by seconds ×
        // 10,000 yields a percent; 5,000,000 µs in a 10 s scene gives 50.
        void reportProgress(string output)
        {
            if (output.StartsWith("out_time_us=") && long.TryParse(output[12..], out var value))
            {
                var percent = Math.Clamp(value / (seconds * 10000), 0, 100);
                progress?.Report($"{Strings.ScenePrefix()}{index + 1}：{scene.Name}{Strings.CompletedPrefix()}{percent.ToString(Strings.PercentFormat())}{Strings.PercentSign()}");
                frameProgress(percent);
            }
        }
        // Page elements come from a Snapshot/Restore round trip of a one-scene project; the loop
        // below resolves text and cards on those restored elements rather than on
        // scene.PageElements.
        var sceneCopy = ProjectStore.Restore(ProjectStore.Snapshot(new TourProject { Scenes = [scene] })).Scenes[0];
        // Keeps selected elements that are visible (no presentation counts as visible), ordered by
        // ZIndex with 0 as default; OrderBy is stable, and later list entries are overlaid on top.
        var elements = sceneCopy.PageElements.Where(item => sceneSettings.ElementIds.Contains(item.Id) && (item.Presentation?.Visible ?? true)).OrderBy(item => item.Presentation?.ZIndex ?? 0).ToList();
        foreach (var element in elements)
        {
            // Falls back to the project's default language when the settings name none.
            RichTextLayout.Resolve(element, project, scene, string.IsNullOrWhiteSpace(settings.Language) ? project.DefaultLanguage : settings.Language);
            var card = PresentationValidation.ResolveCard(project.PresentationTheme, element.Presentation?.Card);
            if (card is not null)
                (element.Presentation ??= new()).Card = card;
        }
        // Numbers the extracted first-frame icon files within this scene.
        var iconIndex = 0;
        // Hotspots come from the scene itself and are appended after all page elements, so their
        // icons are drawn above every page element whatever its ZIndex.
        foreach (var element in scene.Elements.Where(item => sceneSettings.ElementIds.Contains(item.Id) && (item.Presentation?.Visible ?? true)))
        {
            // Validate lets these hotspots through, so they are skipped here with a progress
            // message instead of failing.
            if (IsIconMissing(element)) { progress?.Report($"已跳过暂不支持合成的点位图标：“{element.Name}”。"); continue; }
            var icon = element.IconPath!;
            var animation = HotspotAnimation.Resolve(element);
            // For an animated icon only one frame, cropped to FrameWidth × FrameHeight, is
            // extracted and used as a still image.
            if (animation is not null)
            {
                icon = Path.Combine(temporary, $"{index}{Strings.IconFileInfix()}{iconIndex++}{Strings.PngExtension()}");
                await RunAsync(ffmpeg, new[] { "-v", Strings.ErrorLogLevel(), "-i", element.IconPath!, Strings.VideoFilterOption(), $"{Strings.CropFilter()}{animation.FrameWidth}{Strings.OptionSeparator()}{animation.FrameHeight}{Strings.CropAtOrigin()}", Strings.VideoFramesOption(), Strings.One(), Strings.OverwriteOption(), icon }, token);
            }
            // Half-extent of the icon square on both axes: IconWidth, or 48 when not positive,
            // divided by 20 and clamped to 1–20; a 200-wide icon spans Ath ± 10 and Atv ± 10.
            var size = Math.Clamp((element.IconWidth > 0 ? element.IconWidth : 48) / 20, 1, 20);
            // Becomes an image element when the icon file exists, otherwise a text placeholder;
            // its four corners form the square around the hotspot position.
            elements.Add(new PageElement { Id = element.Id, Name = element.Name, Kind = File.Exists(icon) ? PageElementKind.Image : PageElementKind.Text, Source = icon, Text = "Lucide（暂不支持）", FontSize = 160, BackgroundOpacity = 0, Corners = new() { new() { Ath = element.Ath - size, Atv = element.Atv - size }, new() { Ath = element.Ath + size, Atv = element.Atv - size }, new() { Ath = element.Ath + size, Atv = element.Atv + size }, new() { Ath = element.Ath - size, Atv = element.Atv + size } } });
        }
        foreach (var element in elements)
        {
            token.ThrowIfCancellationRequested(); progress?.Report($"{Strings.ScenePrefix()}{index + 1}{Strings.PreparingElement()}{element.Name}");
            // piece names this element's temporary files. Video and digital-human elements always
            // play and loop; frame sequences use FrameAutoPlay, other kinds AutoPlay.
            var piece = $"{index}-{elementIndex}"; var source = element.Source; var imageLike = element.Kind is PageElementKind.Image or PageElementKind.Text or PageElementKind.Movable; var isVideo = element.Kind is PageElementKind.Video or PageElementKind.DigitalHuman; var play = isVideo || (element.Kind == PageElementKind.Frames ? element.FrameAutoPlay : element.AutoPlay); var loop = isVideo || element.Loop;
            // Text elements and images carrying rich text or caption text are rasterised to a
            // JPEG, which then replaces the source.
            if (element.Kind == PageElementKind.Text || (element.Kind == PageElementKind.Image && (element.RichText is not null || !string.IsNullOrWhiteSpace(element.ImageText))))
            { source = Path.Combine(temporary, piece + ".jpg"); AppHost.RichTextImage.Render(element, source); }
            if (element.Kind == PageElementKind.Frames)
            {
                if (element.Frames.Count == 0) throw new InvalidOperationException(Strings.FrameSequenceIsEmpty() + element.Name);
                // Rejects zero, negatives, values above 120, NaN and positive infinity before the
                // rate reaches ffmpeg.
                if (element.FrameRate is <= 0 or > 120 or double.NaN or double.PositiveInfinity) throw new InvalidOperationException("图片序列帧率必须在 0.1-120 fps 之间。");
                var start = Math.Clamp(element.FrameStart, 0, element.Frames.Count - 1);
                // A non-playing sequence shows just its start frame as a still image.
                if (!play) { source = element.Frames[start]; imageLike = true; }
                else
                {
                    var framesDirectory = Path.Combine(temporary, piece + "-frames"); Directory.CreateDirectory(framesDirectory);
                    // Frames are copied rotated so the start frame comes first: five frames
                    // starting at 3 are written in the order 3, 4, 0, 1, 2.
                    for (var offset = 0; offset < element.Frames.Count; offset++) { token.ThrowIfCancellationRequested(); AppHost.RichTextImage.CopyFrame(element.Frames[(start + offset) % element.Frames.Count], Path.Combine(framesDirectory, $"{Strings.SequenceFramePrefix()}{offset.ToString(Strings.SequenceFrameNumberFormat())}{Strings.PngExtension()}")); }
                    source = Path.Combine(temporary, piece + ".apng");
                    // Encodes the numbered frames at the element's frame rate into one animated
                    // PNG, limited to exactly Frames.Count frames.
                    await RunAsync(ffmpeg, new[] { "-v", Strings.ErrorLogLevel(), "-framerate", F(element.FrameRate), "-i", Path.Combine(framesDirectory, Strings.SequenceFramePattern()), Strings.VideoFilterOption(), Strings.RgbaFormatFilter(), Strings.VideoFramesOption(), element.Frames.Count.ToString(), Strings.VideoCodecOption(), Strings.ApngCodec(), Strings.OverwriteOption(), source }, token);
                }
            }
            // Only a playing, looping non-image source is looped; image-like sources go in as
            // stills, which repeat for every output frame.
            var input = addInput(source, !imageLike && play && loop, imageLike);
            var xMapPath = Path.Combine(temporary, piece + "-map.pgm"); var yMapPath = Path.Combine(temporary, piece + "-crop.pgm");
            // Screen-fixed elements take corners computed from the scene's initial view; others
            // use their own sphere corners.
            var clipCorners = element.IsScreenFixed ? VideoProjection.ScreenCorners(element, scene.InitialView) : element.Corners;
            // Captioned images pass their caption bounds to WriteMaps along with the corners.
            ImageCaptionLayout.Box? captionBox = element.Kind == PageElementKind.Image && (element.RichText is not null || !string.IsNullOrWhiteSpace(element.ImageText)) ? ImageCaptionLayout.Page(element).Bounds : null;
            VideoProjection.WriteMaps(clipCorners, settings.Width, xMapPath, yMapPath, token, captionBox);
            // Both maps enter as still inputs so the same projection applies to every frame.
            var xMapInput = addInput(xMapPath, false, true); var yMapInput = addInput(yMapPath, false, true);
            // Stills need no timing step; a non-playing video holds its first frame for the scene,
            // a playing one is trimmed to it.
            var timing = imageLike ? "" : !play ? Strings.HoldFirstFrameFor() + F(seconds) + Strings.FilterSeparator() : Strings.TrimToDuration() + F(seconds) + Strings.FilterSeparator();
            var chroma = "";
            if (element.ChromaEnabled)
            {
                // The colour must be #RRGGBB and both numbers finite, or the export stops before
                // any filter text is built.
                if (!System.Text.RegularExpressions.Regex.IsMatch(element.ChromaColor, "^#[0-9a-fA-F]{6}$") || !double.IsFinite(element.ChromaTolerance) || !double.IsFinite(element.ChromaSoftness)) throw new InvalidOperationException("綠幕參數無效。");
                // Tolerance and softness are divided by √3 and clamped; 0.5 becomes about 0.2887.
                // The 0.00001 floor keeps tolerance above zero, and the leading # is dropped from
                // the colour.
                var tolerance = F(Math.Clamp(element.ChromaTolerance / Math.Sqrt(3), .00001, 1));
                var blend = F(Math.Clamp(element.ChromaSoftness / Math.Sqrt(3), 0, 1));
                chroma = $"{Strings.ColorKeyFilter()}{element.ChromaColor[1..]}{Strings.OptionSeparator()}{tolerance}{Strings.OptionSeparator()}{blend}{Strings.FilterSeparator()}";
            }
            // Every element first passes through its timing step and a frame-rate step into a
            // label numbered by elementIndex.
            filter.Add($"{Strings.LabelOpen()}{input}{Strings.VideoStreamLabelClose()}{timing}{Strings.FpsFilter()}{settings.FrameRate}{Strings.ElementLabelOpen()}{elementIndex}{Strings.LabelClose()}");
            // Keyed elements go through six chained statements that split the stream, apply the
            // chroma step to one branch and recombine the branches into the same texture label an
            // unkeyed element produces.
            if (element.ChromaEnabled)
            {
                filter.Add($"{Strings.ElementLabelOpen()}{elementIndex}{Strings.SplitToKeyedLabel()}{elementIndex}{Strings.ThenOriginalLabel()}{elementIndex}{Strings.LabelClose()}");
                filter.Add($"{Strings.KeyedLabelOpen()}{elementIndex}{Strings.LabelClose()}{chroma}{Strings.ExtractKeyAlphaLabel()}{elementIndex}{Strings.LabelClose()}");
                filter.Add($"{Strings.OriginalLabelOpen()}{elementIndex}{Strings.SplitToColourLabel()}{elementIndex}{Strings.ThenAlphaCopyLabel()}{elementIndex}{Strings.LabelClose()}");
                filter.Add($"{Strings.AlphaCopyLabelOpen()}{elementIndex}{Strings.ExtractOriginalAlphaLabel()}{elementIndex}{Strings.LabelClose()}");
                filter.Add($"{Strings.KeyAlphaLabelOpen()}{elementIndex}{Strings.ThenOriginalAlphaLabel()}{elementIndex}{Strings.MultiplyAlphaLabel()}{elementIndex}{Strings.LabelClose()}");
                filter.Add($"{Strings.ColourLabelOpen()}{elementIndex}{Strings.ThenMultipliedAlphaLabel()}{elementIndex}{Strings.MergeAlphaToTexture()}{elementIndex}{Strings.LabelClose()}");
            }
            else filter.Add($"{Strings.ElementLabelOpen()}{elementIndex}{Strings.ScaleToTexture()}{elementIndex}{Strings.LabelClose()}");
            // label always names the latest stage of this element; the subtitle and entrance steps
            // each replace it.
            var label = $"{Strings.TextureLabel()}{elementIndex}";
            if (element.Subtitles.Count > 0 && !imageLike)
            {
                // Duration is read from the element's original source, not from a rendered
                // replacement.
                var duration = (await ProbeStreamsAsync(ffprobe, element.Source, token)).FirstOrDefault(item => item.Type == "video")?.Duration ?? 0;
                // A looping element needs a positive duration, since that duration is the step
                // between subtitle repetitions below.
                if (loop && duration <= 0) throw new InvalidOperationException(Strings.VideoDurationUnknown() + element.Name);
                var subtitlePath = piece + ".ass"; var subtitle = new System.Text.StringBuilder(); var lineNumber = 0; for (var start = 0d; start < seconds; start += loop ? duration : seconds) foreach (var line in element.Subtitles) { var begin = start + line.StartSeconds; var end = Math.Min(seconds, start + Math.Min(line.EndSeconds, duration > 0 ? duration : line.EndSeconds)); if (begin >= end) continue; subtitle.AppendLine((++lineNumber).ToString()).AppendLine($"{FormatTimestamp(begin)} --> {FormatTimestamp(end)}").AppendLine(line.Text).AppendLine(); }
                // Written as UTF-8 without a byte order mark.
                await File.WriteAllTextAsync(Path.Combine(temporary, subtitlePath), subtitle.ToString(), new System.Text.UTF8Encoding(false), token);
                // The filter is added only when at least one entry was written; the relative path
                // resolves because the scene's ffmpeg runs with the temporary directory as working
                // directory.
                if (lineNumber > 0) { filter.Add($"{Strings.LabelOpen()}{label}{Strings.SubtitlesFilter()}{subtitlePath}{Strings.SubtitledLabelOpen()}{elementIndex}{Strings.LabelClose()}"); label = $"{Strings.SubtitledLabel()}{elementIndex}"; }
            }
            var presentation = element.Presentation;
            if (presentation is not null && presentation.Entrance != EntranceEffect.None)
            {
                // Duration is kept at least 0.001 s so the easing expressions below never get a
                // zero span.
                var delay = F(presentation.DelaySeconds); var duration = F(Math.Max(.001, presentation.DurationSeconds));
                filter.Add($"{Strings.LabelOpen()}{label}{Strings.FadeInFilter()}{delay}{Strings.DurationParameter()}{duration}{Strings.FadeAlphaToFadedLabel()}{elementIndex}{Strings.LabelClose()}");
                label = $"{Strings.FadedLabel()}{elementIndex}";
                // Scale and slide also build an ease from delay and duration, and composite the
                // element onto a transparent canvas of scene length and frame rate.
                if (presentation.Entrance is EntranceEffect.Scale or EntranceEffect.Slide)
                {
                    var ease = $"{Strings.EaseStart()}{delay}{Strings.EaseDivide()}{duration}{Strings.EaseEnd()}";
                    var scale = presentation.Entrance == EntranceEffect.Scale ? $"{Strings.ScaleWidthStart()}{ease}{Strings.ScaleHeightStart()}{ease}{Strings.ScaleEvaluatePerFrame()}" : Strings.NullFilter();
                    filter.Add($"{Strings.LabelOpen()}{label}{Strings.LabelClose()}{scale}{Strings.ScaledLabelOpen()}{elementIndex}{Strings.LabelClose()}");
                    filter.Add($"{Strings.TransparentCanvas()}{settings.FrameRate}{Strings.DurationParameter()}{F(seconds)}{Strings.CanvasFormatToCanvasLabel()}{elementIndex}{Strings.LabelClose()}");
                    var slide = presentation.Entrance == EntranceEffect.Slide ? $"{Strings.SlideOffsetStart()}{delay}{Strings.EaseDivide()}{duration}{Strings.EaseEnd()}" : Strings.Empty();
                    filter.Add($"{Strings.CanvasLabelOpen()}{elementIndex}{Strings.ThenScaledLabel()}{elementIndex}{Strings.CentredOverlay()}{slide}{Strings.OverlayFormatToSlidLabel()}{elementIndex}{Strings.LabelClose()}");
                    label = $"{Strings.SlidLabel()}{elementIndex}";
                }
            }
            // Projects the element through its two map inputs.
            filter.Add($"{Strings.LabelOpen()}{label}{Strings.LabelJoin()}{xMapInput}{Strings.VideoStreamThenLabel()}{yMapInput}{Strings.RemapToProjectedLabel()}{elementIndex}{Strings.LabelClose()}");
            // Each element overlays the previous layer's output, so after n elements the last
            // video label is n, the one the final step maps.
            filter.Add($"{Strings.VideoLabelOpen()}{elementIndex}{Strings.ThenProjectedLabel()}{elementIndex}{Strings.OverlayToVideoLabel()}{elementIndex + 1}{Strings.LabelClose()}");
            // A separate AudioSource wins at full volume; otherwise an embedded track in the
            // encoded source is used, and it counts as lasting the whole scene for ducking.
            if (settings.IncludeAudio && element.PlaySound && play && !imageLike)
            {
                if (!string.IsNullOrWhiteSpace(element.AudioSource)) await addAudioAsync(element.AudioSource, loop, 1, Strings.ElementAudioLabel() + elementIndex.ToString());
                else if ((await ProbeStreamsAsync(ffprobe, source, token)).Any(item => item.Type == "audio"))
                {
                    filter.Add($"{Strings.LabelOpen()}{input}{Strings.AudioStreamPadAndTrim()}{F(seconds)}{Strings.TrackLabelOpen()}{elementIndex}{Strings.LabelClose()}");
                    audioInputs.Add($"{Strings.TrackLabelOpen()}{elementIndex}{Strings.LabelClose()}");
                    maxAudioDuration = seconds;
                }
            }
            elementIndex++;
        }
        // Voice is added before background music so the ducking in addAudioAsync already knows the
        // voice length.
        if (settings.IncludeAudio)
        {
            if (scene.VoiceOver.AutoPlay && !string.IsNullOrWhiteSpace(scene.VoiceOver.SourcePath)) await addAudioAsync(scene.VoiceOver.SourcePath, scene.VoiceOver.Loop, scene.VoiceOver.Volume, "voice");
            if (scene.BackgroundMusic.AutoPlay && !string.IsNullOrWhiteSpace(scene.BackgroundMusic.SourcePath)) await addAudioAsync(scene.BackgroundMusic.SourcePath, scene.BackgroundMusic.Loop, scene.BackgroundMusic.Volume, "background");
        }
        // A silent track is generated when there is none, so every segment has an audio stream for
        // the concat step, which maps the first audio stream.
        if (audioInputs.Count == 0) filter.Add(Strings.SilentAudio() + F(seconds) + Strings.AudioOutputLabel());
        else filter.Add(string.Concat(audioInputs) + $"{Strings.AudioMixFilter()}{audioInputs.Count}{Strings.AudioMixOptions()}");
        filter.Add($"{Strings.VideoLabelOpen()}{elementIndex}{Strings.FinalVideoFormat()}");
        // The filter is written to a script file rather than passed on the command line.
        var filterPath = Path.Combine(temporary, $"{Strings.FilterFilePrefix()}{index}{Strings.TxtExtension()}"); await File.WriteAllTextAsync(filterPath, string.Join(Strings.FilterChainSeparator(), filter), token);
        // Output length is forced to the rounded scene length; progress goes to standard output,
        // where reportProgress reads it.
        inputs.AddRange(new[] { Strings.FilterScriptOption(), filterPath, Strings.MapOption(), Strings.VideoOutputLabel(), Strings.MapOption(), Strings.AudioOutputLabel(), Strings.DurationOption(), F(seconds), Strings.FrameRateOption(), settings.FrameRate.ToString(), Strings.VideoCodecOption(), Strings.H264Codec(), Strings.PixelFormatOption(), Strings.Yuv420pFormat(), Strings.PresetOption(), Strings.VeryFastPreset(), Strings.AudioCodecOption(), Strings.AacCodec(), Strings.AudioBitrateOption(), Strings.AudioBitrate(), Strings.ProgressOption(), Strings.StandardOutputPipe(), Strings.NoStatsOption(), Strings.OverwriteOption(), Path.Combine(temporary, $"{Strings.SegmentFilePrefix()}{index}.mp4") });
        await RunAsync(ffmpeg, inputs, token, reportProgress, temporary);
    }
    /// <summary>
    /// Throws FileNotFoundException for a missing file; stream order follows ffprobe's output.
    /// </summary>
    private static async Task<ProbedStream[]> ProbeStreamsAsync(string ffprobe, string filePath, CancellationToken token)
    {
        if (!File.Exists(filePath)) throw new FileNotFoundException(Strings.MediaFileNotFound() + filePath);
        using var document = JsonDocument.Parse(await RunAsync(ffprobe, new[] { "-v", Strings.ErrorLogLevel(), "-print_format", "json", "-show_format", "-show_streams", filePath }, token));
        var probedDuration = document.RootElement.TryGetProperty("format", out var format) && format.TryGetProperty("duration", out var formatDuration) && double.TryParse(formatDuration.ToString(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var parsed) && double.IsFinite(parsed) ? parsed : 0d;
        return document.RootElement.GetProperty("streams").EnumerateArray().Select(stream => new ProbedStream(
            stream.GetProperty("codec_type").GetString()!,
            stream.TryGetProperty(Strings.WidthProperty(), out var width) ? width.GetInt32() : 0,
            stream.TryGetProperty(Strings.HeightProperty(), out var height) ? height.GetInt32() : 0,
            stream.TryGetProperty("duration", out var item) && double.TryParse(item.ToString(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var streamDuration) && double.IsFinite(streamDuration) && streamDuration > 0 ? streamDuration : probedDuration)).ToArray();
    }
    /// <summary>
    /// ffprobe may report duration as a string, so the raw text is parsed with the invariant
    /// culture; anything missing, unparsable, non-finite or not positive yields 0.
    /// </summary>
    internal static double ReadDurationProperty(JsonElement element)
        => element.TryGetProperty("duration", out var item) && double.TryParse(item.ToString(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var duration) && double.IsFinite(duration) && duration > 0 ? duration : 0d;
    /// <summary>
    /// Subtitle timestamp text using the format from Strings and the invariant culture.
    /// </summary>
    internal static string FormatTimestamp(double seconds) => TimeSpan.FromSeconds(seconds).ToString(Strings.SubtitleTimestampFormat(), System.Globalization.CultureInfo.InvariantCulture);
    /// <summary>
    /// Arguments go through ArgumentList, one entry per argument. With onOutput set, each stdout
    /// line goes to it and the returned string is empty; otherwise stdout is collected and
    /// returned.
    /// </summary>
    private static async Task<string> RunAsync(string executable, IEnumerable<string> arguments, CancellationToken token, Action<string>? onOutput = null, string? workingDirectory = null)
    {
        token.ThrowIfCancellationRequested();
        var startInfo = new ProcessStartInfo(executable) { UseShellExecute = false, CreateNoWindow = true, RedirectStandardError = true, RedirectStandardOutput = true }; if (workingDirectory is not null) startInfo.WorkingDirectory = workingDirectory;
        foreach (var item in arguments) startInfo.ArgumentList.Add(item);
        using var process = Process.Start(startInfo) ?? throw new IOException("无法启动视频编码器。");
        // Cancellation kills the whole process tree; the exception from a process that has already
        // exited is ignored.
        await using var cancellation = token.Register(() => { try { if (!process.HasExited) process.Kill(true); } catch (InvalidOperationException) { } });
        async Task<string> readOutput()
        {
            var outputBuilder = new System.Text.StringBuilder();
            while (await process.StandardOutput.ReadLineAsync() is { } line) { if (onOutput is not null) onOutput(line); else outputBuilder.AppendLine(line); }
            return outputBuilder.ToString();
        }
        // Standard output and error are read at the same time, so neither pipe can fill up and
        // stall the child.
        var outputTask = readOutput(); var errorTask = process.StandardError.ReadToEndAsync();
        // Waiting uses CancellationToken.None so a killed process is fully awaited; the token is
        // checked before the exit code, so a cancelled run surfaces as cancellation, not an
        // encoding failure.
        await process.WaitForExitAsync(CancellationToken.None); var errorOutput = await errorTask; var output = await outputTask; token.ThrowIfCancellationRequested();
        // A non-zero exit becomes InvalidOperationException carrying at most 3000 characters of
        // error output.
        if (process.ExitCode != 0) throw new InvalidOperationException("视频编码失败：" + errorOutput[..Math.Min(errorOutput.Length, 3000)]);
        return output;
    }
}
