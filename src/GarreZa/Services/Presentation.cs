/*
 * Turns subtitle text into timed cues and turns an element's text into positioned glyphs.
 * SubtitleParser can spread plain lines over a given duration, weighting each line by its
 * non-whitespace characters. It can also parse SRT/WebVTT blocks into validated cues sorted by
 * start time. RichTextLayout builds a rich document from the element's own rich text or from its
 * plain text, validates it, and then places each grapheme. Glyphs go in wrapped, aligned
 * horizontal lines, or in vertical columns that run right to left for image captions in vertical
 * writing mode. Resolve picks a language document and substitutes {{placeholders}}, so it is meant
 * to run before Layout.
 */
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using GarreZa.Models;

namespace GarreZa.Services;

public static class SubtitleParser
{
    /// <summary>
    /// Each cue ends at the share of the duration matching the cumulative weight so far. For
    /// example, duration 10 with weights 2, 3 and 5 gives cues 0–2, 2–5 and 5–10.
    /// </summary>
    public static IReadOnlyList<SubtitleCue> Allocate(string text, double duration)
    {
        if (!double.IsFinite(duration) || duration <= 0 || duration > 86_400) throw new ArgumentException("Subtitle duration must be a finite positive number not exceeding one day.");
        if (text.Length > 1_000_000) throw new ArgumentException("Subtitle text exceeds the import limit.");
        // Blank and whitespace-only lines are dropped, so they receive no time.
        var lines = text.Replace("\r\n", "\n").Split('\n').Select(c => c.Trim()).Where(c => c.Length > 0).ToArray();
        if (lines.Length == 0 || lines.Length > 10_000) throw new ArgumentException("Subtitle text is limited to between one and 10,000 lines.");
        var weights = lines.Select(c => c.EnumerateRunes().Count(r => !Rune.IsWhiteSpace(r))).ToArray();
        var total = weights.Sum();
        var cues = new List<SubtitleCue>();
        var start = 0.0;
        var weight = 0;
        for (var i = 0; i < lines.Length; i++)
        {
            weight += weights[i];
            // The last cue is pinned to the exact duration so floating-point rounding cannot leave
            // a gap at the end.
            var end = i == lines.Length - 1 ? duration : duration * weight / total;
            cues.Add(new SubtitleCue { Text = lines[i], StartSeconds = start, EndSeconds = end });
            // Cues are contiguous, because each one starts where the previous one ended.
            start = end;
        }
        return cues;
    }

    public static IReadOnlyList<SubtitleCue> Parse(string text)
    {
        if (text.Length > 4_000_000) throw new ArgumentException("Subtitle file exceeds the import limit.");
        var cues = new List<SubtitleCue>();
        // Strips a leading BOM, normalises all line endings to \n, then splits into blocks at
        // blank lines, including lines that contain only whitespace.
        var blocks = Regex.Split(text.TrimStart('\uFEFF').Replace("\r\n", "\n").Replace('\r', '\n').Trim(), @"\n\s*\n");
        foreach (var block in blocks)
        {
            var lines = block.Split('\n');
            // The WebVTT header, NOTE, STYLE and REGION blocks carry no cue and are skipped.
            if (lines[0].StartsWith("WEBVTT") || lines[0].StartsWith("NOTE") || lines[0] == "STYLE" || lines[0] == "REGION") continue;
            // The timing line is searched for rather than taken from a fixed index, so an SRT
            // counter or VTT identifier may come before it. Everything after it is the cue text.
            var timingLine = Array.FindIndex(lines, l => l.Contains("-->"));
            if (timingLine < 0) throw new ArgumentException("Each subtitle cue requires a timing line.");
            // Accepts mm:ss.mmm or h:mm:ss,mmm with either separator. The match is not anchored,
            // so VTT cue settings after the end time are ignored.
            var match = Regex.Match(lines[timingLine], @"((?:[0-9]+:)?[0-5][0-9]:[0-5][0-9][,.][0-9]{3})\s*-->\s*((?:[0-9]+:)?[0-5][0-9]:[0-5][0-9][,.][0-9]{3})");
            if (!match.Success) throw new ArgumentException("Invalid SRT/WEBVTT timing in: " + lines[timingLine]);
            var cue = new SubtitleCue
            {
                StartSeconds = Timestamp(match.Groups[1].Value),
                EndSeconds = Timestamp(match.Groups[2].Value),
                Text = string.Join("\n", lines.Skip(timingLine + 1))
            };
            PresentationValidation.Validate(cue);
            cues.Add(cue);
            // The check runs after the add, so the file fails on the 10,001st cue.
            if (cues.Count > 10_000) throw new ArgumentException("Subtitle file is limited to 10,000 cues.");
        }
        // OrderBy is stable, so cues with equal start times keep their file order.
        return cues.OrderBy(c => c.StartSeconds).ToArray();
    }

    /// <summary>
    /// For example, "01:02:03,500" becomes the parts 01, 02 and 03.500, giving 3600 + 120 + 3.5 =
    /// 3723.5 seconds. A two-part value has zero hours.
    /// </summary>
    private static double Timestamp(string value)
    {
        var parts = value.Replace(',', '.').Split(':');
        var seconds = double.Parse(parts[^1], CultureInfo.InvariantCulture);
        var minutes = int.Parse(parts[^2], CultureInfo.InvariantCulture);
        var hours = parts.Length == 3 ? int.Parse(parts[0], CultureInfo.InvariantCulture) : 0;
        if (seconds >= 60 || minutes >= 60) throw new ArgumentException("Subtitle timing seconds and minutes must be less than 60.");
        return hours * 3600 + minutes * 60 + seconds;
    }
}

public static class RichTextLayout
{
    public sealed record Glyph(string Text, TextRun Style, double X, double Y, double Width);

    public static IReadOnlyList<Glyph> Layout(PageElement element, Func<string, TextRun, double> measure, double width, double availableHeight = double.PositiveInfinity)
    {
        // Without rich text, each plain-text line becomes a paragraph with one run that takes the
        // element's alignment and line height.
        var document = element.RichText ?? new RichTextDocument
        {
            Paragraphs = element.Text.Replace("\r\n", "\n").Split('\n').Select(line => new RichTextParagraph
            {
                Align = element.TextAlign,
                LineHeight = element.LineHeight,
                Runs = [new TextRun { Text = line }]
            }).ToList()
        };
        PresentationValidation.Validate(document);
        if (element.Kind == PageElementKind.Image && element.CaptionWritingMode == "vertical")
        {
            var vertical = new List<Glyph>();
            // column is the right edge of the current column, starting at width and moving left.
            // offset is the y position within that column.
            double column = width, offset = 0, columnWidth = 0; int columnStart = 0;
            string align = "left";
            foreach (var paragraph in document.Paragraphs)
            {
                align = paragraph.Align;
                foreach (var source in paragraph.Runs)
                {
                    // Run values override element defaults. Bold, italic and underline come from
                    // the element only when it has no rich text.
                    var style = new TextRun { FontFamily = source.FontFamily ?? element.FontFamily, FontSize = source.FontSize ?? element.FontSize, Color = source.Color ?? element.TextColor, Bold = element.RichText is null ? element.Bold : source.Bold, Italic = element.RichText is null ? element.Italic : source.Italic, Underline = element.RichText is null ? element.Underline : source.Underline };
                    // Text elements (grapheme clusters) keep combining sequences together as one
                    // glyph.
                    var enumerator = StringInfo.GetTextElementEnumerator(source.Text);
                    while (enumerator.MoveNext())
                    {
                        var glyph = enumerator.GetTextElement();
                        if (glyph == "\r") continue;
                        if (glyph == "\n") { BreakColumn(); continue; }
                        // The vertical advance is the font size plus letter spacing, not the
                        // measured glyph size.
                        var advance = style.FontSize!.Value + element.LetterSpacing;
                        // A column breaks only when it is not empty, so a single glyph taller than
                        // the space is still placed.
                        if (offset > 0 && offset + advance > availableHeight) BreakColumn();
                        var glyphWidth = measure(glyph, style);
                        var newColumnWidth = Math.Max(columnWidth, paragraph.LineHeight > 0 ? paragraph.LineHeight : style.FontSize!.Value * 1.6);
                        // When the column widens, glyphs already in it shift left by half the
                        // growth so they stay centred. Growing from 16 to 24 shifts them 4 left.
                        if (newColumnWidth > columnWidth) for (var i = columnStart; i < vertical.Count; i++) vertical[i] = vertical[i] with { X = vertical[i].X - (newColumnWidth - columnWidth) / 2 };
                        columnWidth = newColumnWidth;
                        // Each glyph is centred horizontally on the column's centre line.
                        vertical.Add(new Glyph(glyph, style, column - columnWidth / 2 - glyphWidth / 2, offset, glyphWidth)); offset += advance;
                    }
                }
                // Every paragraph ends its own column.
                BreakColumn();
            }
            return vertical;

            void BreakColumn()
            {
                // Applies vertical alignment to the finished column. With height 100, content 60
                // and "center", glyphs move down 20. Unbounded height applies no shift.
                var origin = double.IsFinite(availableHeight) ? Math.Max(0, availableHeight - offset) * (align == "center" ? .5 : align == "right" ? 1 : 0) : 0;
                for (var i = columnStart; i < vertical.Count; i++) vertical[i] = vertical[i] with { Y = vertical[i].Y + origin };
                // An empty column, such as one made by consecutive newlines, still advances left
                // by 1.6 × the element font size.
                column -= columnWidth > 0 ? columnWidth : element.FontSize * 1.6;
                offset = 0;
                columnWidth = 0;
                columnStart = vertical.Count;
            }
        }
        var glyphs = new List<Glyph>();
        double y = 0;
        foreach (var paragraph in document.Paragraphs)
        {
            var line = new List<Glyph>();
            // The default line height is 1.6 × the element font size. Larger run fonts raise it
            // later.
            double x = 0, height = element.FontSize * 1.6;
            foreach (var source in paragraph.Runs)
            {
                var style = new TextRun { FontFamily = source.FontFamily ?? element.FontFamily, FontSize = source.FontSize ?? element.FontSize, Color = source.Color ?? element.TextColor, Bold = element.RichText is null ? element.Bold : source.Bold, Italic = element.RichText is null ? element.Italic : source.Italic, Underline = element.RichText is null ? element.Underline : source.Underline };
                var enumerator = StringInfo.GetTextElementEnumerator(source.Text);
                while (enumerator.MoveNext())
                {
                    var glyph = enumerator.GetTextElement();
                    if (glyph == "\r") continue;
                    if (glyph == "\n") { Flush(paragraph, ref line, ref x, ref height); continue; }
                    // Letter spacing is folded into each glyph's width, so it also counts toward
                    // wrapping.
                    var glyphWidth = measure(glyph, style) + element.LetterSpacing;
                    // Wrapping happens per glyph, not per word. The first glyph on a line is
                    // always placed, even if it is wider than width.
                    if (x > 0 && x + glyphWidth > width) Flush(paragraph, ref line, ref x, ref height);
                    height = Math.Max(height, style.FontSize!.Value * 1.6);
                    line.Add(new Glyph(glyph, style, x, y, glyphWidth));
                    x += glyphWidth;
                }
            }
            Flush(paragraph, ref line, ref x, ref height);
        }
        return glyphs;

        // Glyph Y is assigned only at flush time, once the line's top is known.
        void Flush(RichTextParagraph paragraph, ref List<Glyph> line, ref double x, ref double height)
        {
            // With width 200 and line width 150, "center" gives an offset of 25. A line wider than
            // width gets a negative value, which is clamped to 0 below.
            var start = paragraph.Align == "center" ? (width - x) / 2 : paragraph.Align == "right" ? width - x : 0;
            glyphs.AddRange(line.Select(g => g with { X = g.X + Math.Max(0, start), Y = y }));
            // An explicit paragraph line height overrides the tallest glyph's height.
            y += paragraph.LineHeight > 0 ? paragraph.LineHeight : height;
            line.Clear(); x = 0; height = element.FontSize * 1.6;
        }
    }

    /// <summary>
    /// Only ASCII-letter names are matched. Any name other than the three listed here yields the
    /// scene count. sceneNumber is the 1-based position of the scene, or 0 if the scene is not in
    /// the list.
    /// </summary>
    public static string Resolve(string text, TourProject project, TourScene scene) => Regex.Replace(text, "{{([a-zA-Z]+)}}", m => m.Groups[1].Value switch
    {
        "projectName" => project.Name,
        "sceneName" => scene.Name,
        "sceneNumber" => (project.Scenes.IndexOf(scene) + 1).ToString(CultureInfo.InvariantCulture),
        _ => project.Scenes.Count.ToString(CultureInfo.InvariantCulture)
    });

    /// <summary>
    /// Chooses the requested language, then the project default, then the element's existing rich
    /// text. The chosen document is copied with placeholders resolved, and the element itself is
    /// changed.
    /// </summary>
    public static void Resolve(PageElement element, TourProject project, TourScene scene, string language)
    {
        var document = element.Languages.FirstOrDefault(l => l.Language == language)?.Document
            ?? element.Languages.FirstOrDefault(l => l.Language == project.DefaultLanguage)?.Document ?? element.RichText;
        if (document is not null) element.RichText = new RichTextDocument
        {
            Paragraphs = document.Paragraphs.Select(p => new RichTextParagraph
            {
                Align = p.Align, LineHeight = p.LineHeight,
                Runs = p.Runs.Select(r => new TextRun
                {
                    Text = Resolve(r.Text, project, scene), FontFamily = r.FontFamily, FontSize = r.FontSize,
                    Color = r.Color, Bold = r.Bold, Italic = r.Italic, Underline = r.Underline
                }).ToList()
            }).ToList()
        };
        // Image elements take their displayed text from ImageText.
        element.Text = Resolve(element.Kind == PageElementKind.Image ? element.ImageText : element.Text, project, scene);
        element.ImageText = Resolve(element.ImageText, project, scene);
    }
}
