/*
 * Request message carrying a requester id; the parameterless constructor generates a fresh Guid.
 */
namespace DIP.Akka.Messages.Commands;

public record CollectDipOperationMode(Guid RequesterId)
{
    public CollectDipOperationMode() : this(Guid.NewGuid())
    {
    }
}
