/*
 * Pairs content with a requestor Guid, which gets a fresh random value when only content is given.
 */
namespace SelreDor.UI.Akka.Messages.Command;

public record MapPackageDescription
{
    public MapPackageDescription(Guid requestorId, string content)
    {
        RequestorId = requestorId;
        Content = content;
    }

    public MapPackageDescription(string content) 
        : this(Guid.NewGuid(), content)
    {
    }

    public Guid RequestorId { get; }

    public string Content { get; }
}
