/*
 * A record that carries only a correlation id.
 */
namespace SelreDor.UI.Akka.Features.OperationMode.Messages.Commands
{
  public sealed record MapOperationMode(Guid CorrelationId);
}
