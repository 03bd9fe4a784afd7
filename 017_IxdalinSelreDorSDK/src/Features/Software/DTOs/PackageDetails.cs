namespace Ixdalin.SelreDor.SDK.Features.Software.DTOs;

/// <summary>
/// Package details that combines the package element and the package owner
/// </summary>
public record PackageDetails(string Name, string Version, string Owner);
