/*
 * Event confirming a persisted operation mode string, or reporting the exception that stopped it,
 * as a Result tied to the requester id.
 */
using Ixdalin.Foundation;
using Ixdalin.SelreDor.SDK.Messages.Events.Interfaces;

namespace Ixdalin.SelreDor.SDK.Messages.Events;

public record class OperationModePersisted(Guid RequesterId, Result<string, Exception> Info) : IEvent
{
    public OperationModePersisted(Guid requestorId, string details):this(requestorId, Result.Ok(details))
    {

    }

    public OperationModePersisted(Guid requestorId, Exception ex) : this(requestorId, Result.Error<string>(ex))
    {

    }
}
