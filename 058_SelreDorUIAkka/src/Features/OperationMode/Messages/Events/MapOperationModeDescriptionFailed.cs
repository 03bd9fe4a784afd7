namespace SelreDor.UI.Akka.Features.OperationMode.Messages.Events;

/// <summary>
/// Message indicating that the operation mode description mapping failed.
/// </summary>
public record MapOperationModeDescriptionFailed
{
    /// <summary>
    /// Initializes a new instance of the <see cref="MapOperationModeDescriptionFailed"/> class.
    /// </summary>
    /// <param name="message">Message explaining the failure.</param>
    public MapOperationModeDescriptionFailed(string message)
    {
        // Stored as given: null or empty text is not rejected and reaches the receiver unchanged.
        Message = message;
    }

    /// <summary>
    /// Gets the message explaining the failure.
    /// </summary>
    public string Message { get; }
}
