namespace Ixdalin.SelreDor.SDK.Features.Software.DTOs;

/// <summary>
/// Represents a logically separated software feature.
/// Also known as module component.
/// </summary>
/// <param name="Name">Unique.</param>
public sealed record PackageModule(string Name, string Version, string DisplayName);
