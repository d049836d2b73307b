using System.Diagnostics;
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
	/// <summary>The pano tool of this platform under the resources root (the runtime's unless given).</summary>
	public static string FindToolPath(string? resourcesRoot = null) => Path.Combine(resourcesRoot ?? PlatformRuntime.ResourcesRoot, "krpanotools",
		OperatingSystem.IsWindows() ? "krpanotools.exe" : OperatingSystem.IsMacOS() ? "krpanotools-mac" : "krpanotools-linux");

	/// <summary>
	/// Turns an equirectangular panorama into the six cube faces in the scene's tile folder under
	/// the data root. Every output line is reported and kept in the log beside that folder.
	/// </summary>
	public static async Task<PanoToolResult> BuildTilesAsync(string source, string sceneId, IProgress<PanoProgress> progress, CancellationToken token)
	{
		string output = Path.Combine(PlatformRuntime.DataRoot, "tiles", sceneId);
		string log = output + ".log";
		string tool = FindToolPath();
		if (!File.Exists(tool))
			return new PanoToolResult(false, output, "Инструмент нарезки панорам не найден: " + tool);
		Directory.CreateDirectory(output);
		// Pass each argument separately; never interpolate paths into shell syntax.
		var info = new ProcessStartInfo(tool)
		{
			WorkingDirectory = Path.GetDirectoryName(tool)!, UseShellExecute = false, CreateNoWindow = true,
			RedirectStandardOutput = true, RedirectStandardError = true,
		};
		foreach (string argument in new[] { "sphere2cube", "-o=" + output, Path.GetFullPath(source) }) info.ArgumentList.Add(argument);
		using var writer = new StreamWriter(log, false);
		try
		{
			using Process process = Process.Start(info) ?? throw new InvalidOperationException(tool);
			// Both streams are read line by line, so neither pipe fills and stalls the tool.
			Task stdout = PumpAsync(process.StandardOutput, writer, progress);
			Task stderr = PumpAsync(process.StandardError, writer, progress);
			try { await process.WaitForExitAsync(token); }
			catch (OperationCanceledException)
			{
				process.Kill(entireProcessTree: true);
				await process.WaitForExitAsync();
				await Task.WhenAll(stdout, stderr);
				return new PanoToolResult(false, output, "Нарезка панорамы отменена.", log);
			}
			await Task.WhenAll(stdout, stderr);
			return process.ExitCode == 0
				? new PanoToolResult(true, output, "", log)
				: new PanoToolResult(false, output, "Инструмент нарезки панорам завершился с кодом " + process.ExitCode + ".", log);
		}
		catch (Exception ex) when (ex is System.ComponentModel.Win32Exception or IOException or InvalidOperationException)
		{
			return new PanoToolResult(false, output, ex.Message, log);
		}
	}

	private static async Task PumpAsync(StreamReader reader, StreamWriter log, IProgress<PanoProgress> progress)
	{
		while (await reader.ReadLineAsync() is { } line)
		{
			lock (log) log.WriteLine(line);
			progress.Report(PanoProgress.Parse(line));
		}
	}
}
