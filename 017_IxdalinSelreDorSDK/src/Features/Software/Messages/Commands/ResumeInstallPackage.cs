/*
 * Command holding an installation correlation id and a package, with a timeout; unlike
 * InstallPackage, it carries no metadata or binaries URLs.
 */
using Ixdalin.SelreDor.SDK.Features.Software.DTOs;
using Ixdalin.SelreDor.SDK.Messages.Contract;

namespace Ixdalin.SelreDor.SDK.Features.Software.Messages.Commands;

public record ResumeInstallPackage(
    Guid CorrelationId,
    TimeSpan Timeout,
    string InstallationCorrelationId,
    PackageElement Package) : CommandWithTimeout<Guid>(CorrelationId, Timeout)
{
    /// <summary>
    /// Shorter constructor that fixes Timeout at two minutes, the same default InstallPackage uses.
    /// </summary>
    public ResumeInstallPackage(Guid correlationId, string installationCorrelationId, PackageElement package) :
        this(correlationId,
             TimeSpan.FromMinutes(2),
             installationCorrelationId,
             package) { }
}
