/*
 * Records for an element's video support with its reason, and for duration defaults with warnings.
 */
namespace GarreZa.Services;

public sealed record VideoElementChoice(string Id, string Name, bool Supported, string Reason);

public sealed record VideoDurationDefaults(
    Dictionary<string, double> Durations,
    bool HasMediaDuration,
    string[] Warnings);
