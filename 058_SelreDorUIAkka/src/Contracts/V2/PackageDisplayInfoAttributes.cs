/*
 * Carries the V1 display-info members unchanged under the V2 namespace.
 */
namespace SelreDor.UI.Akka.Contracts.V2;

internal record PackageDisplayInfoAttributes
    : V1.PackageDisplayInfoAttributes
{
}
