using System.Globalization;
using System.Text.RegularExpressions;

namespace GarreZa.Services;

/// <summary>
/// Message carries the failure text when Success is false; callers read OutputFolder only after a
/// successful run.
/// </summary>
public sealed record PanoToolResult(bool Success, string OutputFolder, string Message, string LogPath = "");

public sealed record PanoProgress(string Message, double? Percent)
{
	public static PanoProgress Parse(string line)
	{
		string message = line.Trim();
		// Takes the first 1–3 digit number directly before a percent sign, at the start or after
		// whitespace, so "45.5 %" gives 45.5.
		Match match = Regex.Match(message, @"(?:^|\s)(\d{1,3}(?:[\.,]\d+)?)\s*%");
		// Invariant parsing leaves a comma-decimal match with no percent. Values above 100, such
		// as "250%", are clamped to 100.
		double? percent = match.Success && double.TryParse(match.Groups[1].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double parsed)
			? Math.Clamp(parsed, 0, 100)
			: null;
		message = message.Replace("[PROCESSOR]", "КЭШИРОВАНИЕ").Replace("[BUILD]", "СБОРКА").Replace("[SUCCESS]", "ГОТОВО").Replace("[ERROR]", "ОШИБКА");
		// Keeps lines to 160 characters: 157 characters followed by "...".
		return new PanoProgress(message.Length > 160 ? message[..157] + "..." : message, percent);
	}
}

public static class PanoToolService
{
	public static string FindToolPath() => throw new NotImplementedException();
	public static Task<PanoToolResult> BuildTilesAsync(string source, string sceneId, IProgress<PanoProgress> progress, CancellationToken token) => throw new NotImplementedException();
}
