/*
 * One name and component entry shown under a package.
 */
namespace SelreDor.UI.Akka.ValueObject;

public sealed record PackageDisplayInfoSubComponent(string Name, string Component);
