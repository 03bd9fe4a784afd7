/*
 * Positional record pairing a package name with a version, compared by value.
 */
namespace Ixdalin.SelreDor.SDK.DTOs;

public record PackageOperation(string Name, string Version);
