/*
 * Display data for one package: its name, its component and the subcomponents listed under it.
 */
namespace SelreDor.UI.Akka.Features.SoftwarePackages.ValueObjects;

internal sealed record PackageDisplayInfoRepresentation(
    string Name,
    string Component,
    System.Collections.Generic.IEnumerable<PackageDisplayInfoSubComponent> SubComponents);
