/*
 * Name and component of one entry in a package representation's subcomponent list.
 */
namespace SelreDor.UI.Akka.Features.SoftwarePackages.ValueObjects;

internal sealed record PackageDisplayInfoSubComponent(string Name, string Component);
