using System;
using Ixdalin.SelreDor.SDK.Messages.Contract;

namespace Ixdalin.SelreDor.SDK.Features.Software.Messages.Commands;

/// <summary>
/// Expects a List of InstalledPackage as response when the command was processed
/// </summary>
public record MapPackagesInstalled(Guid CorrelationId, TimeSpan Timeout) : CommandWithTimeout<Guid>(CorrelationId, Timeout)
{
    /// <summary>
    /// Defaults to a 30-second timeout, shorter than the two minutes the install commands use.
    /// </summary>
    public MapPackagesInstalled(Guid correlationId) :
        this(correlationId,
             TimeSpan.FromSeconds(30)) { }
}
