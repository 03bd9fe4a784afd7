/*
 * Command carrying an operation mode string to persist; if the requester ID is left out, a new
 * random one is generated.
 */
namespace ServiceBus.Akka.Messages.Commands;

public record PersistSystemOperationMode(Guid RequesterId, string OperationMode)
{
    public PersistSystemOperationMode(string operationMode) : this(Guid.NewGuid(), operationMode)
    {
        
    }
}
