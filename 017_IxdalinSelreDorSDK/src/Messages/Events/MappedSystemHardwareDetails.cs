/*
 * Event carrying, for one requester id, either the system hardware details or the exception raised
 * while getting them, inside one Result.
 */
using Ixdalin.Foundation;
using Ixdalin.SelreDor.SDK.DTOs;
using Ixdalin.SelreDor.SDK.Messages.Events.Interfaces;

namespace Ixdalin.SelreDor.SDK.Messages.Events;

public record class MappedSystemHardwareDetails(Guid RequesterId, Result<SystemHardwareDetails, Exception> Info):IEvent
{
    /// <summary>
    /// Success path: stores the details as Result.Ok.
    /// </summary>
    public MappedSystemHardwareDetails(Guid requestorId, SystemHardwareDetails details):this(requestorId, Result.Ok(details))
    {
        
    }

    /// <summary>
    /// Failure path: stores the exception as Result.Error.
    /// </summary>
    public MappedSystemHardwareDetails(Guid requestorId, Exception ex):this(requestorId, Result.Error<SystemHardwareDetails>(ex))
    {

    }
}
