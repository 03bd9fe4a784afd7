/*
 * A message that wraps an OperationModeStatus, with a topic string equal to the type name;
 * deconstruction yields only the status.
 */
using SelreDor.UI.Akka.Contracts;

namespace SelreDor.UI.Akka.Features.OperationMode.Messages.Commands
{
  public sealed record PersistOperationMode
  {
    public PersistOperationMode(OperationModeStatus Status)
    {
      this.Status = Status;
      // Each construction gets a new id, but a with-expression copies the existing id.
      this.CorrelationId = Guid.NewGuid();
    }

    public OperationModeStatus Status { get; init; }

    public static string TOPIC => nameof(PersistOperationMode);

    public Guid CorrelationId { get; }

    public void Deconstruct(out OperationModeStatus Status)
    {
      Status = this.Status;
    }
  }
}
