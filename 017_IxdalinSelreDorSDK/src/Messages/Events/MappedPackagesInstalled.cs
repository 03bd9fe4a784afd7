/*
 * Event carrying, for one requester id, either the installed package details or the exception that
 * prevented getting them, wrapped in one Result.
 */
using Ixdalin.Foundation;
using Ixdalin.SelreDor.SDK.DTOs;
using Ixdalin.SelreDor.SDK.Messages.Events.Interfaces;

namespace Ixdalin.SelreDor.SDK.Messages.Events;

public record class MappedPackagesInstalled(Guid RequesterId, Result<IReadOnlyCollection<PackageDetails>, Exception> Info) : IEvent
{
    /// <summary>
    /// Wraps the details as a successful Result.
    /// </summary>
    public MappedPackagesInstalled(Guid requestorId, IReadOnlyCollection<PackageDetails> details):this(requestorId, Result.Ok(details))
    {

    }

    /// <summary>
    /// Wraps the exception as an error Result, so readers check the single Info field.
    /// </summary>
    public MappedPackagesInstalled(Guid requestorId, Exception ex):this(requestorId, Result.Error<IReadOnlyCollection<PackageDetails>>(ex))
    {

    }
}
