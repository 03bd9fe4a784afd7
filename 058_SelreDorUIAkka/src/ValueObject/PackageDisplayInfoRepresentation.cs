/*
 * Display form of a package: its name, component and sub-components.
 */
namespace SelreDor.UI.Akka.ValueObject;

public sealed record PackageDisplayInfoRepresentation(
    string Name,
    string Component,
    IEnumerable<PackageDisplayInfoSubComponent> SubComponents);
