namespace Ixdalin.M2Mqtt.Akka.Messages.Contract;

/// <summary>
/// The base message type providing common functionality.
/// </summary>
/// <typeparam name="T">The type of the generic Correlation ID.</typeparam>
/// <param name="correlationId">The unique message ID (GUID) associated with the message to be sent.</param>
public abstract record MessageIdentifiable<T>
{
    /// <summary>
    /// The correlation ID of the message.
    /// </summary>
    private readonly T _correlationId;

    /// <summary>
    /// Each derived record overrides this so that equality also compares the concrete message type.
    /// </summary>
    protected virtual Type EqualityContract => typeof(MessageIdentifiable<T>);
    
    public MessageIdentifiable(T correlationId)
    {
        // The check takes the ID as object, so only a null reference-type ID is rejected;
        // value-type IDs always pass.
        ArgumentNullException.ThrowIfNull(correlationId);

        _correlationId = correlationId;
    }

    /// <summary>
    /// Gets the correlation ID.
    /// </summary>
    public T CorrelationId => _correlationId;
}
