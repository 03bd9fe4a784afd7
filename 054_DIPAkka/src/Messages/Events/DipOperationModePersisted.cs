/*
 * Event pairing a requester id with a Result that holds either the persisted operation mode string
 * or the exception raised while persisting. The shorter constructors wrap the value in Ok or Error
 * and use a new Guid when no id is given.
 */
using Ixdalin.Foundation;

namespace DIP.Akka.Messages.Events;

public record DipOperationModePersisted(Guid RequesterId, Result<string, Exception> Info)
{
    public DipOperationModePersisted(Guid requesterId, string operationMode) : this(requesterId, Result.Ok(operationMode))
    {
    }

    public DipOperationModePersisted(string operationMode) : this(Guid.NewGuid(), Result.Ok(operationMode))
    {
    }

    public DipOperationModePersisted(Guid requesterId, Exception exception) : this(requesterId, Result.Error<string>(exception))
    {
    }

    public DipOperationModePersisted(Exception exception) : this(Guid.NewGuid(), Result.Error<string>(exception))
    {
    }
}
