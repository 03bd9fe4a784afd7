/*
 * Command asking to cancel one package install operation, identified by correlation id and
 * package.
 */
using Ixdalin.SelreDor.SDK.DTOs;
using Ixdalin.SelreDor.SDK.Messages.Commands.Interfaces;

namespace Ixdalin.SelreDor.SDK.Messages.Commands;

internal record class CancelInstallOperation(Guid RequesterId, string CorrelationId, PackageOperation Package):ICommand
{
    /// <summary>
    /// Generates a fresh requester id for each instance.
    /// </summary>
    public CancelInstallOperation(string correlationId, PackageOperation package) : this(Guid.NewGuid(), correlationId, package)
    {
    }
}
