/*
 * Immutable pair of a name and a System.Version for one installer dependency.
 */
namespace SelreDor.UI.Akka.Features.SoftwarePackages.DTOs;

public sealed record PackageInstallerDependency(string Name, Version Version);
