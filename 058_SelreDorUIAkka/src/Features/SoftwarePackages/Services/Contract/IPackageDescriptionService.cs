/*
 * Internal contract that maps text content to a package description summary, next to a public
 * model mapper.
 */
using SelreDor.UI.Akka.Features.SoftwarePackages.ValueObjects;

namespace SelreDor.UI.Akka.Features.SoftwarePackages.Services.Contract;

internal interface IPackageDescriptionService
{
    PackageDescriptionSummary MapPackageDescriptionValues(string content);
}

public interface IDIPModelMapper
{
    /// <summary>
    /// Try pattern: the out value is a Result holding either a string or an Exception.
    /// </summary>
    bool TryGetDIPModel(out Ixdalin.Foundation.Result<string, Exception> value);
}
