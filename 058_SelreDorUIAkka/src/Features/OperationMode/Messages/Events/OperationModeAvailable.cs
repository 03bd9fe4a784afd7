using Ixdalin.Foundation;
using SelreDor.UI.Akka.Features.OperationMode.ValueObjects;

namespace SelreDor.UI.Akka.Features.OperationMode.Messages.Events;

/// <summary>
/// Event message indicating that operation mode validation succeeded.
/// </summary>
public sealed record OperationModeAvailable
{
    /// <summary>
    /// Initialize a new instance of the <see cref="OperationModeAvailable"/> record.
    /// </summary>
    public OperationModeAvailable(OperationModeDetails operationModeDetails)
    {
        // The details are checked at construction, so a missing value is caught where the message
        // is built rather than in the actor that receives it.
        OperationModeDetails = operationModeDetails.ThrowIfNull();
    }

    /// <summary>
    /// Get the operation mode information.
    /// </summary>
    public OperationModeDetails OperationModeDetails { get; }
}
