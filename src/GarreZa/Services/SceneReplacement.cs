/*
 * Swaps a scene's source for a new panorama or 3D model file. A blank source leaves the scene
 * untouched. A model is only validated, while a panorama is validated and then tiled through the
 * supplied build delegate. A failed build throws before any scene field changes.
 */
using GarreZa.Models;

namespace GarreZa.Services;

public static class SceneReplacement
{
	public static async Task ReplaceAsync(TourScene scene, string? source, Func<string, string, Task<PanoToolResult>> build)
	{
		if (!string.IsNullOrWhiteSpace(source))
		{
			string full = Path.GetFullPath(source);
			bool model = Scene3DAssets.IsModel(full);
			string tileFolder;
			if (model)
			{
				Scene3DAssets.Validate(full);
				tileFolder = "";
			}
			else
			{
				PanoramaInput.ValidateFile(full, true);
				PanoToolResult result = await build(full, scene.Id);
				if (!result.Success)
					throw new InvalidOperationException("Не удалось обработать панораму: " + result.Message);
				tileFolder = result.OutputFolder;
			}
			(scene.World3D ??= new()).SourcePath = model ? full : "";
			scene.PanoramaPath = model ? "" : full;
			scene.PanoramaTileFolder = tileFolder;
		}
	}
}
