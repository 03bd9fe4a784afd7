/*
 * Command requesting the system operation mode; the parameterless constructor assigns a new random
 * requester ID on each call.
 */
namespace ServiceBus.Akka.Messages.Commands;

public record CollectSystemOperationMode(Guid RequesterId)
{
    public CollectSystemOperationMode() : this(Guid.NewGuid())
    {
        
    }
}
