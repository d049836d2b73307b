using App.Resources;
using SkiaSharp;
using Xunit;

namespace Dorralor.Tests;

public class IconTests
{
    [Fact]
    public async Task HotspotIconsListTheLibraryAndShowAFrameStripAsAnimated()
    {
        await using var host = await HostHarness.StartAsync();
        var library = Path.Combine(host.Resources, ResourceStrings.LoadString147(), ResourceStrings.LoadString148());
        Directory.CreateDirectory(library);
        Png(Path.Combine(library, "arrow.png"), 64, 64);
        Png(Path.Combine(library, "dot.png"), 48, 48);
        Png(Path.Combine(library, "arrow" + ResourceStrings.LoadString169()), 64, 640);

        var icons = (await host.CallAsync(ResourceStrings.LoadString418())).EnumerateArray().ToDictionary(icon => icon.GetProperty("name").GetString()!);
        Assert.Equal(["arrow", "dot"], icons.Keys.Order());
        var animation = icons["arrow"].GetProperty("animation");
        Assert.True(icons["arrow"].GetProperty("animated").GetBoolean());
        Assert.Equal(10, animation.GetProperty("FrameCount").GetInt32());
        Assert.True(animation.GetProperty("Vertical").GetBoolean());
        Assert.False(icons["dot"].GetProperty("animated").GetBoolean());
    }

    private static void Png(string path, int width, int height)
    {
        using var bitmap = new SKBitmap(width, height);
        bitmap.Erase(SKColors.White);
        using var data = bitmap.Encode(SKEncodedImageFormat.Png, 100);
        File.WriteAllBytes(path, data.ToArray());
    }
}
