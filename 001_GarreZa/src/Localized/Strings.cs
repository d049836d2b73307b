namespace Localized;

/// <summary>Text, file names, signatures and ffmpeg command fragments used by the library.</summary>
public static class Strings
{
    // AppPaths: a macOS bundle runs from Contents/MacOS and keeps Info.plist in Contents.
    public static string BundleCodeFolderName() => "MacOS";
    public static string ContentMarkerFileName() => "Info.plist";

    // Device identity and attestation.
    public static string P() => "";
    public static string aE() => "\n";
    public static string Fe() => "GarreZa";
    public static string FF() => "device.key";
    public static string Ff() => "garreza.device.key";
    public static string FG() => "GZ-";
    public static string Fg() => "garreza";

    // Watermark.
    public static string fj() => "无法读取图片。";
    public static string T() => "Microsoft YaHei";
    public static string fK() => "试用版 · 未授权";
    public static string en() => "*";

    // File extensions, compared in lower case with the dot.
    public static string fh() => ".jpg";
    public static string fI() => ".jpeg";
    public static string aH() => ".png";
    public static string fi() => ".bmp";
    public static string o() => ".gif";
    public static string fJ() => ".webp";
    public static string Fq() => ".mp4";
    public static string FR() => ".m4v";
    public static string Fr() => ".mov";
    public static string Fu() => ".webm";
    public static string Ft() => ".mp3";
    public static string FS() => ".wav";
    public static string FT() => ".ogg";
    public static string Fs() => ".m4a";
    public static string FU() => ".aac";
    public static string FV() => ".flac";
    public static string O() => ".glb";
    public static string FN() => ".html";
    public static string Fn() => ".htm";

    // File signatures and MP4 box types.
    public static string Fv() => "ftyp";
    public static string FW() => "moov";
    public static string Fw() => "mdat";
    public static string FX() => "wide";
    public static string Fx() => "RIFF";
    public static string FY() => "WAVE";
    public static string Fy() => "OggS";
    public static string FZ() => "fLaC";
    public static string Fz() => "ID3";
    public static string fA() => "ADIF";

    // Media kinds. The image kind is the one the host passes for frames and hotspot assets.
    public static string CG() => App.Resources.ResourceStrings.LoadString80();
    public static string FK() => "video";
    public static string Fk() => "audio";
    public static string FL() => "digitalHuman";
    public static string FM() => "movable";
    public static string Fl() => "model";
    public static string Fm() => "web";

    // Property names whose files are checked after an edit.
    public static string fB() => "Source";
    public static string fb() => "AudioSource";
    public static string fC() => "Frames";
    public static string fc() => "GalleryItems";
    public static string fD() => "SourcePath";
    public static string fd() => "Assets";
    public static string fE() => "IconPath";
    public static string fe() => "VideoPoster";
    public static string fF() => "CoverImagePath";
    public static string ff() => "ImagePath";
    public static string fG() => "PanoramaPath";
    public static string fg() => "UserHotspotIcons";
    public static string kB() => "*.*";

    // Media check messages.
    public static string FH() => "无法识别的图片格式。";
    public static string Fh() => "全景图不能是动图。";
    public static string FI() => "图片已损坏，无法完整解码。";
    public static string Fi() => "全景图必须是 2:1 的等距柱状投影图，当前尺寸为 ";
    public static string FJ() => "×";
    public static string Fj() => "。";
    public static string FO() => "未知的媒体类型。";
    public static string Fo() => "不支持的文件类型，仅支持：";
    public static string FP() => "、";
    public static string Fp() => "文件不存在：";
    public static string FQ() => "文件为空。";
    public static string fa() => "文件内容与扩展名不符。";
    public static string fH() => "所选文件与文件类型筛选不匹配。";

    // Hotspot icons and page elements.
    /// <summary>The frame-strip marker: the host's animated-sibling suffix without its extension.</summary>
    public static string IndicatorFrameBase() => System.IO.Path.GetFileNameWithoutExtension(App.Resources.ResourceStrings.LoadString169());
    public static string FrameFilePrefix() => "frame";
    public static string FrameNumberFormat() => "00";
    public static string ImageExtensionPng() => ".png";
    public static string EnterThreeDigitNumber() => "请输入三位数字";
    public static string PreservedPagePropertyA() => "Presentation";
    public static string PreservedPagePropertyB() => "Interactions";
    public static string PreservedPagePropertyC() => "HotspotOwnerId";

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
    public static string WebkitInspector() => "WEBKIT_inspector";
    public static string ExtrasEditor() => "EXTRAS_editor";
    public static string TitleEditor() => "TITLE_editor";
    public static string ModelUsesUnsupportedValidationExtension() => "模型使用了不受支持的验证扩展。";

    // Pano tool registration.
    public static string Q() => "N";
    public static string lD() => "-o=";
    public static string ld() => "register";

    // Spherical video metadata (Google spherical video V1).
    public static string Ji() => "MP4 文件的盒结构已损坏。";
    public static string JJ() => "moov 盒必须是文件的最后一个盒，且小于 64 MiB。";
    public static string Jj() => "MP4 文件缺少 moov 盒。";
    public static string JK() => "<?xml version=\"1.0\"?><rdf:SphericalVideo xmlns:rdf=\"http://www.w3.org/1999/02/22-rdf-syntax-ns#\" xmlns:GSpherical=\"http://ns.google.com/videos/1.0/spherical/\"><GSpherical:Spherical>true</GSpherical:Spherical><GSpherical:Stitched>true</GSpherical:Stitched><GSpherical:StitchingSoftware>Dorralor</GSpherical:StitchingSoftware><GSpherical:ProjectionType>equirectangular</GSpherical:ProjectionType></rdf:SphericalVideo>";
    public static string Jk() => "FFCC8263F8554A938814587A02521FDD";
    public static string JL() => "uuid";
    public static string Jl() => "trak";
    public static string lF() => "mdia";
    public static string lf() => "hdlr";
    public static string lG() => "vide";
    public static string JM() => "MP4 文件中没有视频轨道。";
    public static string lg() => "MP4 盒头不完整。";
    public static string lH() => "MP4 盒大小无效。";

    // Video export: formats, messages and names.
    public static string JI() => "0.######";
    public static string jA() => @"hh\:mm\:ss\,fff";
    public static string bs() => "0";
    public static string cD() => "%";
    public static string cn() => "width";
    public static string co() => "height";
    public static string kR() => "error";
    public static string JR() => " / ";
    public static string nA() => "：视频时长超过 3600 秒，将按 3600 秒导出。";
    public static string Ju() => "/opt/homebrew/bin";
    public static string JV() => "/usr/local/bin";
    public static string JY() => "视频导出设置缺少当前项目的场景，请重新生成默认设置。";
    public static string JZ() => "所选元素不支持合成到视频。";
    public static string Nm() => "正在渲染场景 ";
    public static string lr() => "场景 ";
    public static string lS() => "，已完成 ";
    public static string MJ() => "：正在准备元素 ";
    public static string lU() => "全景图必须是 2:1 的等距柱状投影：";
    public static string ln() => "找不到素材文件：";
    public static string nb() => "所选音频文件不含音轨：";
    public static string MK() => "图片序列没有任何帧：";
    public static string mc() => "无法检测视频时长，不能循环字幕：";
    public static string NV() => "找不到媒体文件：";
    public static string lu() => "panorama-";
    public static string Mf() => "-icon-";
    public static string Ml() => "frame";
    public static string MM() => "0000";
    public static string MN() => "frame%04d.png";
    public static string mT() => "sound";
    public static string mY() => "filter-";
    public static string my() => ".txt";
    public static string NI() => "scene-";
    public static string lm() => "file 'scene-";
    public static string lN() => ".mp4'";

    // ffmpeg command-line arguments.
    public static string lV() => "-nostdin";
    public static string lW() => "-stats_period";
    public static string cR() => "1";
    public static string lO() => "-loop";
    public static string lP() => "-stream_loop";
    public static string lp() => "-1";
    public static string lQ() => "-ignore_loop";
    public static string MG() => "-vf";
    public static string Mh() => "-frames:v";
    public static string Mn() => "format=rgba";
    public static string MO() => "-c:v";
    public static string Mo() => "apng";
    public static string MI() => "-y";
    public static string mz() => "-filter_complex_script";
    public static string NA() => "-map";
    public static string Na() => "[v]";
    public static string NB() => "-t";
    public static string Nb() => "-r";
    public static string NC() => "libx264";
    public static string Nc() => "-pix_fmt";
    public static string ND() => "yuv420p";
    public static string Nd() => "-preset";
    public static string NE() => "veryfast";
    public static string Ne() => "-c:a";
    public static string NF() => "aac";
    public static string Nf() => "-b:a";
    public static string NG() => "192k";
    public static string Ng() => "-progress";
    public static string NH() => "pipe:1";
    public static string Nh() => "-nostats";
    public static string Nr() => "-f";
    public static string NS() => "concat";
    public static string Ns() => "-safe";
    public static string NT() => "0:v";
    public static string Nt() => "0:a";
    public static string NU() => "-c";
    public static string Nu() => "copy";

    // Filter graph: the chains of one scene are joined with mZ into a -filter_complex_script file.
    public static string mZ() => ";\n";
    public static string kC() => "[";
    public static string Mt() => "]";
    public static string Dm() => ",";
    public static string lE() => ":";
    public static string Mg() => "crop=";
    public static string MH() => ":0:0";

    // Panorama base [v0], with optional tone curve (lutrgb) and sharpening (geq); the still is
    // filtered once and its frame repeated.
    public static string lw() => "[0:v]scale=";
    public static string lX() => ",setsar=1,loop=loop=-1:size=1[v0]";
    public static string lx() => "clip(val*";
    public static string lY() => "+255*";
    public static string ly() => "*pow(1-val/255,2)+255*";
    public static string lZ() => "*pow(val/255,2),0,255)";
    /// <summary>
    /// The kernel pieces take the five weights top, left, centre, right, bottom of a cross-shaped
    /// sharpen whose four outer weights are equal; geq is used because convolution takes integers only.
    /// </summary>
    public static string lz() => "clip(";
    public static string MA() => "*(p(X,Y-1)+p(X,Y+1))/2+";
    public static string da() => "*p(X,Y)+";
    public static string Ma() => "*(p(X-1,Y)+p(X+1,Y)-p(X,Y)),0,255)";
    public static string MB() => ",lutrgb=r='";
    public static string Mb() => "':g='";
    public static string MC() => "':b='";
    public static string Mc() => "',geq=r='";
    public static string MD() => "':g='";
    public static string Md() => "':b='";
    public static string ME() => "',setsar=1,loop=loop=-1:size=1[v0]";

    // Element source [e#] -> 1024x1024 texture with alpha [s#].
    public static string MS() => ":v]";
    public static string Mq() => "trim=end_frame=1,tpad=stop_mode=clone:stop_duration=";
    public static string MQ() => "trim=duration=";
    public static string Ms() => "fps=";
    public static string MT() => "[e";
    public static string mb() => "]scale=1024:1024,setsar=1,format=yuva444p[s";
    public static string mC() => "s";
    // Chroma key: the key's alpha is multiplied with the source's own alpha.
    public static string Mr() => "colorkey=0x";
    public static string MU() => "]format=rgba,split[ck";
    public static string Mu() => "][co";
    public static string MV() => "[ck";
    public static string Mv() => "alphaextract[ka";
    public static string MW() => "[co";
    public static string Mw() => "]split[cc";
    public static string MX() => "][cx";
    public static string Mx() => "[cx";
    public static string MY() => "]alphaextract[oa";
    public static string My() => "[ka";
    public static string MZ() => "][oa";
    public static string Mz() => "]blend=all_mode=multiply[am";
    public static string mA() => "[cc";
    public static string ma() => "][am";
    public static string mB() => "]alphamerge,scale=1024:1024,setsar=1,format=yuva444p[s";

    // Subtitles [t#].
    public static string mE() => "]subtitles=f=";
    public static string me() => "[t";
    public static string mF() => "t";

    // Entrance: fade [f#], then for scale/slide a transparent canvas [cv#] with the element
    // scaled [sc#] and overlaid [sl#].
    public static string mf() => "]fade=t=in:st=";
    public static string mG() => ":d=";
    public static string mg() => ":alpha=1[f";
    public static string mH() => "f";
    public static string mh() => "(clip((t-";
    public static string mI() => ")/";
    public static string mi() => ",0,1))";
    public static string mj() => "scale=w='max(1,iw*";
    public static string mK() => ")':h='max(1,ih*";
    public static string mk() => ")':eval=frame";
    public static string mJ() => "null";
    public static string mL() => "[sc";
    public static string ml() => "color=c=black@0:s=1024x1024:r=";
    public static string mM() => ",format=yuva444p[cv";
    public static string mn() => "[cv";
    public static string mO() => "][sc";
    public static string mo() => "]overlay=x='(W-w)/2':y='(H-h)/2";
    public static string mN() => "+H*(1-clip((t-";
    public static string mm() => "";
    public static string mP() => "':format=yuv444[sl";
    public static string mp() => "sl";

    // Projection onto the panorama [p#] and overlay onto the base [v#].
    public static string mQ() => "][";
    public static string mq() => ":v][";
    public static string mR() => ":v]remap=fill=black@0[p";
    public static string mr() => "[v";
    public static string mS() => "][p";
    public static string ms() => "]overlay=format=auto[v";
    public static string mx() => "]format=yuv420p[v]";

    // Audio: each track is padded and trimmed to the scene, then all are mixed into [a].
    public static string nD() => ":a]volume=";
    /// <summary>Background music plays at 30% of its volume until the longest other audio ends.</summary>
    public static string nC() => "*(0.3+0.7*gte(t\\,";
    public static string nc() => ")):eval=frame";
    public static string nd() => ",apad,atrim=duration=";
    public static string mt() => ":a]apad,atrim=duration=";
    public static string mU() => "[track";
    public static string mv() => "anullsrc=r=48000:cl=stereo,atrim=duration=";
    public static string mW() => "[a]";
    public static string mw() => "amix=inputs=";
    public static string mX() => ":duration=longest:normalize=0,aformat=sample_fmts=fltp:sample_rates=48000:channel_layouts=stereo[a]";
}
