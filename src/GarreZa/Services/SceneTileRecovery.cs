/*
 * Decides whether a scene's tile folder is complete and rebuilds the tiles of scenes where it is
 * not. HasTiles accepts either six plain face images or a tour.xml whose first scene cube lists
 * levels. It expands every level's tile path for each face, row and column, and treats a read,
 * parse or range failure as missing tiles.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using GarreZa.Models;

namespace GarreZa.Services;

public static class SceneTileRecovery
{
	public static bool HasTiles(TourScene scene)
	{
		string? folder = scene.PanoramaTileFolder;
		if (string.IsNullOrWhiteSpace(folder) || !Directory.Exists(folder))
			return false;
		string tourXml = Path.Combine(folder, "tour.xml");
		if (!File.Exists(tourXml))
			return new[] { "f", "r", "b", "l", "u", "d" }.All(name => File.Exists(Path.Combine(folder, name + ".jpg")));
		try
		{
			XElement? cube = XDocument.Load(tourXml).Descendants("scene").FirstOrDefault()?.Element("cube");
			if (cube is null)
				return false;
			XElement[] levels = cube.Descendants("level").ToArray();
			if (levels.Length == 0)
				return false;
			foreach (XElement level in levels)
			{
				string template = (string?)level.Attribute("tile_path") ?? "";
				if (string.IsNullOrWhiteSpace(template))
					return false;
				int[]? tilesSize = (string?)level.Attribute("tiles_size") is { } value
					? value.Split(',').Select(int.Parse).ToArray()
					: null;
				// The tile edge comes from the first number of tiles_size, otherwise from the
				// cube's tile_size, otherwise 512. For example, tiles_size="512,2048" gives tile
				// 512 and sizes [2048], so count = ceil(2048 / 512) = 4 and 6 × 4 × 4 = 96 files
				// are checked.
				int tile = tilesSize?[0] ?? (int?)cube.Attribute("tile_size") ?? 512;
				if (tile <= 0)
					return false;
				int[] sizes = tilesSize?.Skip(1).ToArray() ?? new[] { (int?)level.Parent?.Attribute("size") ?? tile };
				if (sizes.Length == 0)
					return false;
				for (int i = 0; i < sizes.Length; i++)
				{
					int count = (int)Math.Ceiling(sizes[i] / (double)tile);
					if (count < 1 || count > 1024)
						return false;
					foreach (string face in new[] { "f", "r", "b", "l", "u", "d" })
						for (int row = 1; row <= count; row++)
							for (int column = 1; column <= count; column++)
							{
								// A zero after % pads the number to two digits, as krpano's %0v and %0h do.
								string file = Regex.Replace(template, @"%(0)?(i|l|c|y)", match =>
								{
									if (match.Groups[2].Value == "i")
										return face;
									// %l takes the 1-based position within this level's size list,
									// %y the row and %c the column.
									int number = match.Groups[2].Value == "l" ? i + 1 :
										match.Groups[2].Value == "y" ? row : column;
									return number.ToString(match.Groups[1].Success ? "0" + match.Groups[1].Value : "", CultureInfo.InvariantCulture);
								});
								// A % left after expansion marks a placeholder this code does not
								// handle, and the folder is then treated as incomplete.
								if (file.Contains('%') || !File.Exists(Path.Combine(folder, file)))
									return false;
							}
				}
			}
			return true;
		}
		catch (Exception ex) when (ex is IOException or XmlException or UnauthorizedAccessException or FormatException or OverflowException)
		{
			return false;
		}
	}

	public static async Task<bool> EnsureAsync(TourProject project, Func<TourScene, Task<PanoToolResult>> build)
	{
		bool changed = false;
		foreach (TourScene scene in project.Scenes.ToArray()) {
			if (scene.Is3D || HasTiles(scene))
				continue;
			// This throws rather than skipping, so the first scene with a missing source stops the
			// pass. Scenes updated before it keep their new folders.
			if (!File.Exists(scene.PanoramaPath))
				throw new InvalidOperationException("Исходная панорама сцены «" + scene.Name + "» недоступна.");
			PanoToolResult result = await build(scene);
			if (!result.Success)
				throw new InvalidOperationException("Не удалось обновить просмотр сцены «" + scene.Name + "»: " + result.Message);
			scene.PanoramaTileFolder = result.OutputFolder;
			changed = true;
		}
		return changed;
	}
}
