/*
 * Gathers the library's literals behind parameterless methods, grouped by use: bundle layout,
 * device identity, watermark, extensions and signatures, media kinds, edited property names, GLB
 * checks, MP4 spherical metadata, and ffmpeg arguments. Callers join the filter-graph fragments
 * with numbers and labels into each scene's filter script. Brackets and quotes balance only across
 * the pieces meant to go together. Two values, ImageKind and IndicatorFrameBase, are read from
 * ResourceStrings at call time rather than written here.
 */
namespace Localized;

/// <summary>Text, file names, signatures and ffmpeg command fragments used by the library.</summary>
public static class Strings
{
    // AppPaths: a macOS bundle runs from Contents/MacOS and keeps Info.plist in Contents.
    public static string BundleCodeFolderName() => "MacOS";
    public static string ContentMarkerFileName() => "Info.plist";

    // Device identity and attestation.
    public static string Empty() => "";
    /// <summary>
    /// Changing this separator changes any text joined with it, so anything hashed or signed over
    /// that text would no longer match.
    /// </summary>
    public static string CanonicalSeparator() => "\n";
    /// <summary>
    /// Folder, file and secret names locate the device key; renaming any of them means a key
    /// already stored under the old name is no longer found.
    /// </summary>
    public static string DeviceFolderName() => "GarreZa";
    public static string DeviceFileName() => "device.key";
    public static string DeviceKeySecretName() => "garreza.device.key";
    /// <summary>
    /// AttestedCodePrefix returns this value, so changing it changes which codes are sent attested.
    /// </summary>
    public static string DeviceIdentityPrefix() => "GZ-";
    public static string AttestationProduct() => "garreza";

    // Watermark.
    public static string ImageCouldNotBeRead() => "无法读取图片。";
    public static string WatermarkFontFamily() => "Microsoft YaHei";
    public static string WatermarkText() => "试用版 · 未授权";
    public static string AllFilesSearchPattern() => "*";

    // File extensions, compared in lower case with the dot.
    public static string JpgExtension() => ".jpg";
    public static string JpegExtension() => ".jpeg";
    public static string PngExtension() => ".png";
    public static string BmpExtension() => ".bmp";
    public static string GifExtension() => ".gif";
    public static string WebpExtension() => ".webp";
    public static string Mp4Extension() => ".mp4";
    public static string M4vExtension() => ".m4v";
    public static string MovExtension() => ".mov";
    public static string WebmExtension() => ".webm";
    public static string Mp3Extension() => ".mp3";
    public static string WavExtension() => ".wav";
    public static string OggExtension() => ".ogg";
    public static string M4aExtension() => ".m4a";
    public static string AacExtension() => ".aac";
    public static string FlacExtension() => ".flac";
    public static string GlbExtension() => ".glb";
    public static string HtmlExtension() => ".html";
    public static string HtmExtension() => ".htm";

    // File signatures and MP4 box types.
    public static string FtypBox() => "ftyp";
    public static string MoovBox() => "moov";
    public static string MdatBox() => "mdat";
    public static string WideBox() => "wide";
    public static string RiffSignature() => "RIFF";
    public static string WaveSignature() => "WAVE";
    public static string OggSignature() => "OggS";
    public static string FlacSignature() => "fLaC";
    public static string Id3Signature() => "ID3";
    public static string AdifSignature() => "ADIF";

    // Media kinds. The image kind is the one the host passes for frames and hotspot assets.
    public static string ImageKind() => App.Resources.ResourceStrings.LoadString80();
    /// <summary>
    /// These kind names are compared with the kind strings that callers pass, so they must match
    /// those strings exactly.
    /// </summary>
    public static string VideoKind() => "video";
    public static string AudioKind() => "audio";
    public static string DigitalHumanKind() => "digitalHuman";
    public static string MovableKind() => "movable";
    public static string ModelKind() => "model";
    public static string WebKind() => "web";

    // Property names whose files are checked after an edit.
    public static string SourceProperty() => "Source";
    public static string AudioSourceProperty() => "AudioSource";
    public static string FramesProperty() => "Frames";
    public static string GalleryItemsProperty() => "GalleryItems";
    public static string SourcePathProperty() => "SourcePath";
    public static string AssetsProperty() => "Assets";
    public static string IconPathProperty() => "IconPath";
    public static string VideoPosterProperty() => "VideoPoster";
    public static string CoverImagePathProperty() => "CoverImagePath";
    public static string ImagePathProperty() => "ImagePath";
    public static string PanoramaPathProperty() => "PanoramaPath";
    public static string UserHotspotIconsProperty() => "UserHotspotIcons";
    public static string AllFilesFilterPattern() => "*.*";

    // Media check messages.
    public static string UnrecognizedImageFormat() => "无法识别的图片格式。";
    public static string PanoramaCannotBeAnimated() => "全景图不能是动图。";
    public static string ImageIsCorrupt() => "图片已损坏，无法完整解码。";
    /// <summary>
    /// The text ends where the size goes, so the caller appends the dimensions joined by
    /// SizeSeparator and then FullStop.
    /// </summary>
    public static string PanoramaMustBeTwoToOne() => "全景图必须是 2:1 的等距柱状投影图，当前尺寸为 ";
    public static string SizeSeparator() => "×";
    public static string FullStop() => "。";
    public static string UnknownMediaKind() => "未知的媒体类型。";
    public static string UnsupportedFileType() => "不支持的文件类型，仅支持：";
    public static string ListSeparator() => "、";
    public static string FileNotFound() => "文件不存在：";
    public static string FileIsEmpty() => "文件为空。";
    public static string ContentDoesNotMatchExtension() => "文件内容与扩展名不符。";
    public static string FileDoesNotMatchFilter() => "所选文件与文件类型筛选不匹配。";

    // Hotspot icons and page elements.
    /// <summary>The frame-strip marker: the host's animated-sibling suffix without its extension.</summary>
    public static string IndicatorFrameBase() => System.IO.Path.GetFileNameWithoutExtension(App.Resources.ResourceStrings.LoadString169());
    public static string FrameFilePrefix() => "frame";
    /// <summary>
    /// With FrameFilePrefix this gives names such as frame07; numbers above 99 print all their
    /// digits, so 123 gives frame123.
    /// </summary>
    public static string FrameNumberFormat() => "00";
    public static string EnterThreeDigitNumber() => "请输入三位数字";
    public static string PresentationProperty() => "Presentation";
    public static string InteractionsProperty() => "Interactions";
    public static string HotspotOwnerIdProperty() => "HotspotOwnerId";

    // GLB validation.
    public static string ModelFileCouldNotBeReadSafely() => "无法安全读取模型文件。";
    public static string ModelFileSizeIsUnsupported() => "模型文件大小不受支持。";
    public static string FileIsNotAValidGlbContainer() => "文件不是有效的 GLB 容器。";
    public static string GlbMetadataHeaderIsInvalid() => "GLB 元数据头无效。";
    public static string Animations() => "animations";
    public static string Materials() => "materials";
    public static string Name() => "name";
    public static string Rect() => "rect";
    public static string ModelContainsUnsupportedPreviewNameComponent() => "模型包含不受支持的预览名称组件。";
    public static string ExtensionsUsed() => "extensionsUsed";
    /// <summary>
    /// These three names go with the unsupported validation-extension message that follows.
    /// </summary>
    public static string WebkitInspector() => "WEBKIT_inspector";
    public static string ExtrasEditor() => "EXTRAS_editor";
    public static string TitleEditor() => "TITLE_editor";
    public static string ModelUsesUnsupportedValidationExtension() => "模型使用了不受支持的验证扩展。";

    // Pano tool registration.
    public static string CompactGuidFormat() => "N";
    /// <summary>
    /// The value follows the "=" directly, so option and value form a single argument.
    /// </summary>
    public static string OutputFileOption() => "-o=";
    public static string RegisterCommand() => "register";

    // Spherical video metadata (Google spherical video V1).
    public static string Mp4BoxStructureIsCorrupt() => "MP4 文件的盒结构已损坏。";
    /// <summary>
    /// The message sets two limits: moov must be the last box and smaller than 64 MiB, which is
    /// 67,108,864 bytes.
    /// </summary>
    public static string MoovMustBeLastBox() => "moov 盒必须是文件的最后一个盒，且小于 64 MiB。";
    public static string Mp4HasNoMoovBox() => "MP4 文件缺少 moov 盒。";
    /// <summary>
    /// One fixed RDF/XML payload, written as it stands, so any edit must keep it valid XML.
    /// </summary>
    public static string SphericalVideoXml() => "<?xml version=\"1.0\"?><rdf:SphericalVideo xmlns:rdf=\"http://www.w3.org/1999/02/22-rdf-syntax-ns#\" xmlns:GSpherical=\"http://ns.google.com/videos/1.0/spherical/\"><GSpherical:Spherical>true</GSpherical:Spherical><GSpherical:Stitched>true</GSpherical:Stitched><GSpherical:StitchingSoftware>Dorralor</GSpherical:StitchingSoftware><GSpherical:ProjectionType>equirectangular</GSpherical:ProjectionType></rdf:SphericalVideo>";
    /// <summary>
    /// 32 hex digits, which parse to the 16 bytes of a uuid box's extended type.
    /// </summary>
    public static string SphericalVideoUuid() => "FFCC8263F8554A938814587A02521FDD";
    public static string UuidBox() => "uuid";
    public static string TrakBox() => "trak";
    public static string MdiaBox() => "mdia";
    public static string HdlrBox() => "hdlr";
    /// <summary>
    /// The hdlr handler type that marks a video track in MP4, as "soun" marks audio.
    /// </summary>
    public static string VideoHandlerType() => "vide";
    public static string Mp4HasNoVideoTrack() => "MP4 文件中没有视频轨道。";
    public static string Mp4BoxHeaderIsIncomplete() => "MP4 盒头不完整。";
    public static string Mp4BoxSizeIsInvalid() => "MP4 盒大小无效。";

    // Video export: formats, messages and names.
    public static string FilterNumberFormat() => "0.######";
    /// <summary>
    /// A TimeSpan format with escaped colon and comma; 65.25 seconds gives 00:01:05,250. hh shows
    /// only the hours part, so whole days would drop out.
    /// </summary>
    public static string SubtitleTimestampFormat() => @"hh\:mm\:ss\,fff";
    public static string PercentFormat() => "0";
    public static string PercentSign() => "%";
    public static string WidthProperty() => "width";
    public static string HeightProperty() => "height";
    public static string ErrorLogLevel() => "error";
    public static string SceneElementSeparator() => " / ";
    /// <summary>
    /// Appended after a scene name; the text says durations over 3600 seconds are exported at 3600.
    /// </summary>
    public static string DurationCappedAt3600Seconds() => "：视频时长超过 3600 秒，将按 3600 秒导出。";
    public static string HomebrewBinFolder() => "/opt/homebrew/bin";
    public static string LocalBinFolder() => "/usr/local/bin";
    public static string SettingsMissingScene() => "视频导出设置缺少当前项目的场景，请重新生成默认设置。";
    public static string ElementNotSupportedInVideo() => "所选元素不支持合成到视频。";
    public static string RenderingScene() => "正在渲染场景 ";
    public static string ScenePrefix() => "场景 ";
    public static string CompletedPrefix() => "，已完成 ";
    public static string PreparingElement() => "：正在准备元素 ";
    public static string PanoramaMustBeEquirectangular() => "全景图必须是 2:1 的等距柱状投影：";
    public static string AssetFileNotFound() => "找不到素材文件：";
    public static string AudioFileHasNoTrack() => "所选音频文件不含音轨：";
    public static string FrameSequenceIsEmpty() => "图片序列没有任何帧：";
    public static string VideoDurationUnknown() => "无法检测视频时长，不能循环字幕：";
    public static string MediaFileNotFound() => "找不到媒体文件：";
    public static string PanoramaFilePrefix() => "panorama-";
    public static string IconFileInfix() => "-icon-";
    public static string SequenceFramePrefix() => "frame";
    public static string SequenceFrameNumberFormat() => "0000";
    /// <summary>
    /// A printf-style pattern that ffmpeg expands to frame0001.png for 1. It has to stay in step
    /// with SequenceFramePrefix, SequenceFrameNumberFormat and the .png extension used when the
    /// frames are written.
    /// </summary>
    public static string SequenceFramePattern() => "frame%04d.png";
    public static string ElementAudioLabel() => "sound";
    public static string FilterFilePrefix() => "filter-";
    public static string TxtExtension() => ".txt";
    public static string SegmentFilePrefix() => "scene-";
    /// <summary>
    /// With ConcatLineSuffix and 3 in between, a concat list line reads file 'scene-3.mp4'; that
    /// number must match the segment file named with SegmentFilePrefix.
    /// </summary>
    public static string ConcatLinePrefix() => "file 'scene-";
    public static string ConcatLineSuffix() => ".mp4'";

    // ffmpeg command-line arguments.
    public static string NoStdinOption() => "-nostdin";
    /// <summary>
    /// Given One() as its value, -stats_period reports progress once per second.
    /// </summary>
    public static string StatsPeriodOption() => "-stats_period";
    public static string One() => "1";
    public static string LoopOption() => "-loop";
    public static string StreamLoopOption() => "-stream_loop";
    /// <summary>
    /// Given to -stream_loop, -1 repeats the input without end, so a duration or trim has to bound
    /// the result.
    /// </summary>
    public static string LoopForever() => "-1";
    public static string IgnoreLoopOption() => "-ignore_loop";
    public static string VideoFilterOption() => "-vf";
    public static string VideoFramesOption() => "-frames:v";
    public static string RgbaFormatFilter() => "format=rgba";
    public static string VideoCodecOption() => "-c:v";
    public static string ApngCodec() => "apng";
    public static string OverwriteOption() => "-y";
    /// <summary>
    /// Reads the graph from a file instead of the command line, so long graphs avoid shell quoting
    /// and length limits.
    /// </summary>
    public static string FilterScriptOption() => "-filter_complex_script";
    public static string MapOption() => "-map";
    public static string VideoOutputLabel() => "[v]";
    public static string DurationOption() => "-t";
    public static string FrameRateOption() => "-r";
    public static string H264Codec() => "libx264";
    public static string PixelFormatOption() => "-pix_fmt";
    public static string Yuv420pFormat() => "yuv420p";
    public static string PresetOption() => "-preset";
    public static string VeryFastPreset() => "veryfast";
    public static string AudioCodecOption() => "-c:a";
    public static string AacCodec() => "aac";
    public static string AudioBitrateOption() => "-b:a";
    public static string AudioBitrate() => "192k";
    public static string ProgressOption() => "-progress";
    /// <summary>
    /// -progress pipe:1 writes key=value progress lines to standard output; -nostats removes the
    /// usual status line.
    /// </summary>
    public static string StandardOutputPipe() => "pipe:1";
    public static string NoStatsOption() => "-nostats";
    public static string FormatOption() => "-f";
    public static string ConcatFormat() => "concat";
    public static string SafeOption() => "-safe";
    public static string FirstVideoStream() => "0:v";
    public static string FirstAudioStream() => "0:a";
    public static string CodecOption() => "-c";
    /// <summary>
    /// -c copy joins the segments without re-encoding, so every scene segment must share the same
    /// codec settings.
    /// </summary>
    public static string CopyCodec() => "copy";

    // Filter graph: the chains of one scene are joined with FilterChainSeparator into a -filter_complex_script file.
    public static string FilterChainSeparator() => ";\n";
    public static string LabelOpen() => "[";
    public static string LabelClose() => "]";
    public static string FilterSeparator() => ",";
    public static string OptionSeparator() => ":";
    public static string CropFilter() => "crop=";
    /// <summary>
    /// Appended after width and height, crop=W:H:0:0 keeps the top-left W by H area, for example
    /// crop=1920:960:0:0.
    /// </summary>
    public static string CropAtOrigin() => ":0:0";

    // Panorama base [v0], with optional tone curve (lutrgb) and sharpening (geq); the still is
    // filtered once and its frame repeated.
    public static string PanoramaScaleFilter() => "[0:v]scale=";
    /// <summary>
    /// loop=-1 with size=1 repeats the first frame forever, so the scaled still is filtered only
    /// once.
    /// </summary>
    public static string PanoramaStillLoop() => ",setsar=1,loop=loop=-1:size=1[v0]";
    /// <summary>
    /// The pieces assemble clip(val*E+255*S*pow(1-val/255,2)+255*H*pow(val/255,2),0,255). With E=1,
    /// S=0.1, H=0 and val=128, this gives 128+25.5*0.248, about 134.3, and shadows lift the most
    /// where val is dark.
    /// </summary>
    public static string ToneCurveExposure() => "clip(val*";
    public static string ToneCurveShadows() => "+255*";
    public static string ToneCurveHighlights() => "*pow(1-val/255,2)+255*";
    public static string ToneCurveEnd() => "*pow(val/255,2),0,255)";
    /// <summary>
    /// The kernel pieces take the five weights top, left, centre, right, bottom of a cross-shaped
    /// sharpen whose four outer weights are equal; geq is used because convolution takes integers only.
    /// </summary>
    public static string SharpenKernelStart() => "clip(";
    public static string SharpenVerticalTerm() => "*(p(X,Y-1)+p(X,Y+1))/2+";
    public static string SharpenCentreTerm() => "*p(X,Y)+";
    public static string SharpenHorizontalTermEnd() => "*(p(X-1,Y)+p(X+1,Y)-p(X,Y)),0,255)";
    /// <summary>
    /// lutrgb takes one quoted expression per channel. The quote opened here is closed by
    /// GreenChannel, BlueChannel and SharpenFilter in turn, so the tone expression is inserted
    /// three times.
    /// </summary>
    public static string ToneCurveFilter() => ",lutrgb=r='";
    public static string GreenChannel() => "':g='";
    public static string BlueChannel() => "':b='";
    public static string SharpenFilter() => "',geq=r='";
    /// <summary>
    /// Closes the last quoted expression before the still loop; without it the quote opened by
    /// SharpenFilter stays open.
    /// </summary>
    public static string AdjustedPanoramaStillLoop() => "',setsar=1,loop=loop=-1:size=1[v0]";

    // Element source [e#] -> 1024x1024 texture with alpha [s#].
    public static string VideoStreamLabelClose() => ":v]";
    /// <summary>
    /// Keeps only the first frame and clones it for the number of seconds appended after
    /// stop_duration=, which turns a single image into a clip of that length.
    /// </summary>
    public static string HoldFirstFrameFor() => "trim=end_frame=1,tpad=stop_mode=clone:stop_duration=";
    public static string TrimToDuration() => "trim=duration=";
    public static string FpsFilter() => "fps=";
    public static string ElementLabelOpen() => "[e";
    /// <summary>
    /// Every element becomes a 1024x1024 yuva444p texture with alpha, the same size as the
    /// transparent canvas, so later overlays line up.
    /// </summary>
    public static string ScaleToTexture() => "]scale=1024:1024,setsar=1,format=yuva444p[s";
    public static string TextureLabel() => "s";
    // Chroma key: the key's alpha is multiplied with the source's own alpha.
    public static string ColorKeyFilter() => "colorkey=0x";
    public static string SplitToKeyedLabel() => "]format=rgba,split[ck";
    public static string ThenOriginalLabel() => "][co";
    public static string KeyedLabelOpen() => "[ck";
    public static string ExtractKeyAlphaLabel() => "alphaextract[ka";
    public static string OriginalLabelOpen() => "[co";
    public static string SplitToColourLabel() => "]split[cc";
    public static string ThenAlphaCopyLabel() => "][cx";
    public static string AlphaCopyLabelOpen() => "[cx";
    public static string ExtractOriginalAlphaLabel() => "]alphaextract[oa";
    public static string KeyAlphaLabelOpen() => "[ka";
    public static string ThenOriginalAlphaLabel() => "][oa";
    /// <summary>
    /// Multiply blending keeps the lower alpha in effect: a keyed pixel (0) gives 0 whatever its
    /// source alpha, and key 255 over source 128 gives 128.
    /// </summary>
    public static string MultiplyAlphaLabel() => "]blend=all_mode=multiply[am";
    public static string ColourLabelOpen() => "[cc";
    public static string ThenMultipliedAlphaLabel() => "][am";
    public static string MergeAlphaToTexture() => "]alphamerge,scale=1024:1024,setsar=1,format=yuva444p[s";

    // Subtitles [t#].
    public static string SubtitlesFilter() => "]subtitles=f=";
    public static string SubtitledLabelOpen() => "[t";
    public static string SubtitledLabel() => "t";

    // Entrance: fade [f#], then for scale/slide a transparent canvas [cv#] with the element
    // scaled [sc#] and overlaid [sl#].
    public static string FadeInFilter() => "]fade=t=in:st=";
    public static string DurationParameter() => ":d=";
    public static string FadeAlphaToFadedLabel() => ":alpha=1[f";
    public static string FadedLabel() => "f";
    /// <summary>
    /// Assembles (clip((t-S)/D,0,1)), a progress value from 0 to 1; with S=1 and D=0.5, at t=1.25
    /// it gives 0.5.
    /// </summary>
    public static string EaseStart() => "(clip((t-";
    public static string EaseDivide() => ")/";
    public static string EaseEnd() => ",0,1))";
    /// <summary>
    /// eval=frame re-evaluates the size on every frame, and max(1,…) keeps width and height at
    /// least 1 while progress is still 0.
    /// </summary>
    public static string ScaleWidthStart() => "scale=w='max(1,iw*";
    public static string ScaleHeightStart() => ")':h='max(1,ih*";
    public static string ScaleEvaluatePerFrame() => ")':eval=frame";
    public static string NullFilter() => "null";
    public static string ScaledLabelOpen() => "[sc";
    /// <summary>
    /// A fully transparent 1024x1024 canvas at the frame rate that follows r=, the same size as the
    /// element textures.
    /// </summary>
    public static string TransparentCanvas() => "color=c=black@0:s=1024x1024:r=";
    public static string CanvasFormatToCanvasLabel() => ",format=yuva444p[cv";
    public static string CanvasLabelOpen() => "[cv";
    public static string ThenScaledLabel() => "][sc";
    /// <summary>
    /// Centres the element, so a 512-wide element on the 1024 canvas sits at x=256. The y quote is
    /// left open, either for SlideOffsetStart or for closing by OverlayFormatToSlidLabel.
    /// </summary>
    public static string CentredOverlay() => "]overlay=x='(W-w)/2':y='(H-h)/2";
    /// <summary>
    /// Adds H*(1-progress) to y, so on a 1024 canvas the element starts 1024 below centre, is 512
    /// below at half progress and centred at the end.
    /// </summary>
    public static string SlideOffsetStart() => "+H*(1-clip((t-";
    public static string OverlayFormatToSlidLabel() => "':format=yuv444[sl";
    public static string SlidLabel() => "sl";

    // Projection onto the panorama [p#] and overlay onto the base [v#].
    public static string LabelJoin() => "][";
    public static string VideoStreamThenLabel() => ":v][";
    /// <summary>
    /// remap takes its inputs in the order source, X map, Y map; fill=black@0 leaves pixels that
    /// nothing maps to transparent.
    /// </summary>
    public static string RemapToProjectedLabel() => ":v]remap=fill=black@0[p";
    public static string VideoLabelOpen() => "[v";
    public static string ThenProjectedLabel() => "][p";
    /// <summary>
    /// Each projected element is overlaid on the current base and yields a new [v…] label that the
    /// next element builds on.
    /// </summary>
    public static string OverlayToVideoLabel() => "]overlay=format=auto[v";
    /// <summary>
    /// Converts the final base to yuv420p under the label [v], which is the label that -map [v]
    /// selects.
    /// </summary>
    public static string FinalVideoFormat() => "]format=yuv420p[v]";

    // Audio: each track is padded and trimmed to the scene, then all are mixed into [a].
    public static string AudioVolumeFilter() => ":a]volume=";
    /// <summary>Background music plays at 30% of its volume until the longest other audio ends.</summary>
    public static string BackgroundDuckingStart() => "*(0.3+0.7*gte(t\\,";
    public static string BackgroundDuckingEnd() => ")):eval=frame";
    /// <summary>
    /// apad extends a track with silence and atrim cuts it at the duration that follows, so each
    /// track ends up exactly the scene's length.
    /// </summary>
    public static string PadAndTrimAudio() => ",apad,atrim=duration=";
    public static string AudioStreamPadAndTrim() => ":a]apad,atrim=duration=";
    public static string TrackLabelOpen() => "[track";
    /// <summary>
    /// Silent 48 kHz stereo audio trimmed to the duration that follows, in the same format as the
    /// final mix.
    /// </summary>
    public static string SilentAudio() => "anullsrc=r=48000:cl=stereo,atrim=duration=";
    public static string AudioOutputLabel() => "[a]";
    public static string AudioMixFilter() => "amix=inputs=";
    /// <summary>
    /// normalize=0 keeps each track's level instead of dividing by the number of inputs; the output
    /// is float planar 48 kHz stereo labelled [a].
    /// </summary>
    public static string AudioMixOptions() => ":duration=longest:normalize=0,aformat=sample_fmts=fltp:sample_rates=48000:channel_layouts=stereo[a]";
}
