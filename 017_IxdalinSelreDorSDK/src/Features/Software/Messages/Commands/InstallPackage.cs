/*
 * Command record for a package install. It carries the package name and version, a metadata URL
 * with its SHA-256 string and an optional binaries URL, and inherits a correlation id and timeout.
 */
using Ixdalin.SelreDor.SDK.Features.Software.DTOs;
using Ixdalin.SelreDor.SDK.Messages.Contract;

namespace Ixdalin.SelreDor.SDK.Features.Software.Messages.Commands;

public record InstallPackage(
    Guid CorrelationId,
    TimeSpan Timeout,
    string InstallationCorrelationId,
    PackageElement Package,
    string MetadataURL,
    string MetadataFileSHA256,
    string? BinariesURL = null) : CommandWithTimeout<Guid>(CorrelationId, Timeout)
{
    /// <summary>
    /// Shorter constructor for callers without a binaries URL: it fixes Timeout at two minutes and
    /// passes null for BinariesURL.
    /// </summary>
    public InstallPackage(Guid correlationId, string installationCorrelationId, PackageElement package, string metadataURL, string metadataFileSHA256) :
        this(correlationId,
             TimeSpan.FromMinutes(2),
             installationCorrelationId,
             package,
             metadataURL,
             metadataFileSHA256,
             null) { }
}
