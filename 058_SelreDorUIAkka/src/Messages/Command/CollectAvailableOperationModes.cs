/*
 * Carries a requester Guid; calling it without arguments assigns a fresh random one.
 */
namespace SelreDor.UI.Akka.Messages.Command;

public record CollectAvailableOperationModes(Guid RequesterId)
{
    public CollectAvailableOperationModes() 
        : this(Guid.NewGuid())
    {
    }

    public Guid RequesterId { get; init; } = RequesterId;
}
