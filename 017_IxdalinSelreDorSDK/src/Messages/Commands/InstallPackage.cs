/*
 * Command record asking for a package to be installed from a metadata URL, with a requester id,
 * timeout and correlation id. The shorter constructors fill in defaults: a two-minute timeout and
 * a new requester id.
 */
using Ixdalin.SelreDor.SDK.DTOs;
using Ixdalin.SelreDor.SDK.Messages.Commands.Interfaces;

namespace Ixdalin.SelreDor.SDK.Messages.Commands;

public record InstallPackage(Guid RequesterId, TimeSpan Timeout, string CorrelationId, PackageOperation Package, string MetadataURL) : ICommandTimeout
{
    public InstallPackage(Guid requesterId, string correlationId, PackageOperation package, string metadataURL) : this(
        requesterId, TimeSpan.FromMinutes(2),  correlationId, package, metadataURL)
    { }

    /// <summary>
    /// Each call draws a fresh Guid, so two commands built here with equal arguments are still
    /// unequal records.
    /// </summary>
    public InstallPackage(TimeSpan timeout, string correlationId, PackageOperation package, string metadataURL) : this(Guid.NewGuid(),
        timeout, correlationId, package, metadataURL)
    { }

    public InstallPackage(string correlationId, PackageOperation package, string metadataURL): this (
        Guid.NewGuid(), TimeSpan.FromMinutes(2), correlationId, package, metadataURL)
    { }
}
