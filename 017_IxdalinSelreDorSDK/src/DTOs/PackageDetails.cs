/*
 * Positional record holding a package's name, version and owner, compared by value.
 */
namespace Ixdalin.SelreDor.SDK.DTOs;

public record PackageDetails(string Name, string Version, string Owner);
