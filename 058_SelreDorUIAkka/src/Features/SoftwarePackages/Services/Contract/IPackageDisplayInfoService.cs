/*
 * Internal contract that parses raw string content into a PackageDisplayInfoRepresentation value.
 */
using static SelreDor.UI.Akka.ValueObjects;

namespace SelreDor.UI.Akka.Features.SoftwarePackages.Services.Contract;

internal interface IPackageDisplayInfoService
{
    PackageDisplayInfoRepresentation ParsePackageDisplayInfoValues(string content);
}
