/*
 * Carries one progress report: a message, an optional percentage and a stage name.
 */
namespace GarreZa.Services;

public sealed record VideoExportProgress(string Message, double? Percent, string Stage);
