/*
 * Pairs a content string with a requestor Guid; passing only content generates a new Guid.
 */
namespace SelreDor.UI.Akka.Messages.Command;

public record MapPackageDisplayInfo(Guid RequestorId, string Content)
{
    public MapPackageDisplayInfo(string content) : this(Guid.NewGuid(), content)
    {
    }

    public Guid RequestorId { get; init; } = RequestorId;

    public string Content { get; init; } = Content;
}
