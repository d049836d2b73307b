/*
 * Describes an animated hotspot icon by its content hash, the size of each frame and the number of
 * frames, with an optional vertical flag.
 */
namespace GarreZa.Models;

public sealed record HotspotIconAnimation(
    string ContentHash,
    int FrameWidth,
    int FrameHeight,
    int FrameCount)
{
    public bool Vertical { get; init; }
}
