/*
 * Event returning the collected operation mode string or the exception that stopped collection,
 * wrapped in a Result for the requester id.
 */
using Ixdalin.Foundation;
using Ixdalin.SelreDor.SDK.Messages.Events.Interfaces;

namespace Ixdalin.SelreDor.SDK.Messages.Events;

public record class OperationModeCollected(Guid RequesterId, Result<string, Exception> Info):IEvent
{
    public OperationModeCollected(Guid requestorId, string operationMode):this(requestorId, Result.Ok(operationMode))
    {

    }

    public OperationModeCollected(Guid requestorId, Exception ex):this(requestorId, Result.Error<string>(ex))
    {

    }
}
