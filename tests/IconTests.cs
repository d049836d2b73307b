/*
 * Checks the icon list the host returns, first with no project open and then after opening a
 * project that names its own icon files. Each listing is read into a dictionary keyed by icon
 * name, so the key set can be compared and each icon's animation fields checked.
 */
using App.Resources;
using GarreZa.Models;
using SkiaSharp;
using Xunit;

namespace Dorralor.Tests;

public class IconTests
{
    [Fact]
    public async Task HotspotIconsListTheLibraryAndShowAFrameStripAsAnimated()
    {
        await using var host = await HostHarness.StartAsync();
        var icons = (await host.CallAsync(ResourceStrings.LoadString418())).EnumerateArray().ToDictionary(icon => icon.GetProperty("name").GetString()!);
        // With no project open the list holds exactly the two built-in icons, compared in sorted
        // order.
        Assert.Equal(["arrow", "dot"], icons.Keys.Order());
        var animation = icons["arrow"].GetProperty("animation");
        Assert.True(icons["arrow"].GetProperty("animated").GetBoolean());
        // The built-in arrow is a strip of 10 frames stacked vertically, while the dot is not
        // animated.
        Assert.Equal(10, animation.GetProperty("FrameCount").GetInt32());
        Assert.True(animation.GetProperty("Vertical").GetBoolean());
        Assert.False(icons["dot"].GetProperty("animated").GetBoolean());

        // Without the frame marker in their names, a user's strips are told by their sizes.
        var strips = new[] { (Name: "spin", Width: 64, Height: 640), (Name: "wave", Width: 640, Height: 64) }.Select(strip =>
        {
            // A blank bitmap is enough here, because only the proportions are checked: 64x640 is
            // ten 64x64 frames stacked vertically, and 640x64 is ten side by side.
            using var bitmap = new SKBitmap(strip.Width, strip.Height);
            var path = Path.Combine(host.Root, strip.Name + ".png");
            File.WriteAllBytes(path, bitmap.Encode(SKEncodedImageFormat.Png, 100).ToArray());
            return path;
        }).ToList();
        // Opening a project whose UserHotspotIcons holds the two paths makes the next listing
        // include them, keyed by file name without extension.
        await host.OpenAsync(new TourProject { UserHotspotIcons = strips }, Path.Combine(host.Root, "icons.json"));
        icons = (await host.CallAsync(ResourceStrings.LoadString418())).EnumerateArray().ToDictionary(icon => icon.GetProperty("name").GetString()!);
        Assert.Equal((10, true), (icons["spin"].GetProperty("animation").GetProperty("FrameCount").GetInt32(), icons["spin"].GetProperty("animation").GetProperty("Vertical").GetBoolean()));
        Assert.Equal((10, false), (icons["wave"].GetProperty("animation").GetProperty("FrameCount").GetInt32(), icons["wave"].GetProperty("animation").GetProperty("Vertical").GetBoolean()));
    }
}
