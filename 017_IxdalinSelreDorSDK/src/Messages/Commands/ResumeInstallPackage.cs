/*
 * Command to resume installing a package, identified by correlation id and the package's name and
 * version, with no metadata URL. Its defaults match the install command's: a two-minute timeout
 * and a new requester id.
 */
using Ixdalin.SelreDor.SDK.DTOs;
using Ixdalin.SelreDor.SDK.Messages.Commands.Interfaces;

namespace Ixdalin.SelreDor.SDK.Messages.Commands;

public record ResumeInstallPackage(Guid RequesterId, TimeSpan Timeout, string CorrelationId, PackageOperation Package) : ICommandTimeout
{
    public ResumeInstallPackage(Guid requesterId, string correlationId, PackageOperation package) : this(
        requesterId, TimeSpan.FromMinutes(2),  correlationId, package)
    { }

    public ResumeInstallPackage(TimeSpan timeout, string correlationId, PackageOperation package) : this(Guid.NewGuid(),
        timeout, correlationId, package)
    { }

    public ResumeInstallPackage(string correlationId, PackageOperation package): this (
        Guid.NewGuid(), TimeSpan.FromMinutes(2), correlationId, package)
    { }
}
