/*
 * Parses raw package description text into a PackageDescriptionSummary value object.
 */
using static SelreDor.UI.Akka.ValueObjects;

namespace SelreDor.UI.Akka.Features.SoftwarePackages.Services;

public interface IPackageDescriptionService
{
    PackageDescriptionSummary ParsePackageDescriptionValues(string content);
}
