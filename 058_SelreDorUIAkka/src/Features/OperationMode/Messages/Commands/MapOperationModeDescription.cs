/*
 * A message that carries text content and hands its correlation id to the MessageIdentifiable
 * base; the one-argument constructor creates a new Guid for it.
 */
using SelreDor.UI.CrossCutting.Messages.Contract;

namespace SelreDor.UI.Akka.Features.OperationMode.Messages.Commands
{
  public sealed record MapOperationModeDescription : MessageIdentifiable<Guid>
  {
    public MapOperationModeDescription(Guid CorrelationId, string Content)
      : base(CorrelationId)
    {
      this.Content = Content;
    }

    public MapOperationModeDescription(string content)
      : this(Guid.NewGuid(), content)
    { }

    public string Content { get; init; }
  }
}
