/*
 * Positional event record holding a single collected OperationModeStatus value.
 */
namespace SelreDor.UI.Akka.Messages.Event
{
    public record OperationModeCollected(OperationModeStatus OperationMode);
}
