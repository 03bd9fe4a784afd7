/*
 * Event pairing a requester id with a Result that holds either the collected operation mode string
 * or the exception that prevented collection. The shorter constructors wrap the value in Ok or
 * Error and use a new Guid when no id is given.
 */
using Ixdalin.Foundation;

namespace DIP.Akka.Messages.Events;

public record DipOperationModeCollected(Guid RequesterId, Result<string, Exception> Info)
{
    public DipOperationModeCollected(Guid requesterId, string operationMode) : this(requesterId, Result.Ok(operationMode))
    {
    }

    public DipOperationModeCollected(string operationMode) : this(Guid.NewGuid(), Result.Ok(operationMode))
    {
    }

    public DipOperationModeCollected(Guid requesterId, Exception exception) : this(requesterId, Result.Error<string>(exception))
    {
    }

    public DipOperationModeCollected(Exception exception) : this(Guid.NewGuid(), Result.Error<string>(exception))
    {
    }
}
