/*
 * Carries a requester Guid, generated fresh by the parameterless constructor.
 */
namespace SelreDor.UI.Akka.Messages.Command;

public record CollectAvailablePackages(Guid RequesterId)
{
    public CollectAvailablePackages() 
        : this(Guid.NewGuid())
    {
    }

    public Guid RequesterId { get; init; } = RequesterId;
}
