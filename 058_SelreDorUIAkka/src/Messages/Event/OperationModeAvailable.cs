/*
 * Event record wrapping OperationModeDetails; the constructor passes the argument through
 * ThrowIfNull before storing it in a read-only property.
 */
using Ixdalin.Foundation;
using SelreDor.UI.Akka.ValueObject;

namespace SelreDor.UI.Akka.Messages.Event
{
    public record OperationModeAvailable
    {
        public OperationModeAvailable(OperationModeDetails operationModeDetails)
        {
            OperationModeDetails = operationModeDetails.ThrowIfNull(nameof(operationModeDetails));
        }

        public OperationModeDetails OperationModeDetails { get; }
    }
}
