/*
 * Pairs a content string with a requester Guid; the single-argument constructor generates the
 * Guid.
 */
namespace SelreDor.UI.Akka.Messages.Command;

public record MapOperationModeDescription(Guid RequesterId, string Content)
{
    public MapOperationModeDescription(string content) : this(Guid.NewGuid(), content)
    {
    }

    public Guid RequesterId { get; init; } = RequesterId;

    public string Content { get; init; } = Content;
}
