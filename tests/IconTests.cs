using App.Resources;
using Xunit;

namespace Dorralor.Tests;

public class IconTests
{
    [Fact]
    public async Task HotspotIconsListTheLibraryAndShowAFrameStripAsAnimated()
    {
        await using var host = await HostHarness.StartAsync();
        var icons = (await host.CallAsync(ResourceStrings.LoadString418())).EnumerateArray().ToDictionary(icon => icon.GetProperty("name").GetString()!);
        Assert.Equal(["arrow", "dot"], icons.Keys.Order());
        var animation = icons["arrow"].GetProperty("animation");
        Assert.True(icons["arrow"].GetProperty("animated").GetBoolean());
        Assert.Equal(10, animation.GetProperty("FrameCount").GetInt32());
        Assert.True(animation.GetProperty("Vertical").GetBoolean());
        Assert.False(icons["dot"].GetProperty("animated").GetBoolean());
    }
}
