namespace Ixdalin.M2Mqtt.Akka.Messages.Contract;

/// <summary>
/// Generic MqttTopicsMessage<br/>
/// It carries an array of topics to which the message is to be sent.
/// </summary>
/// <typeparam name="T"></typeparam>
/// <param name="correlationId">The unique message ID (GUID) associated with the message to be sent.</param>
/// <param name="topics">The topics to which the message is to be sent.</param>
public abstract record MqttTopicsMessage<T> : MessageIdentifiable<T>
{
    /// <summary>
    /// The topics.
    /// </summary>
    private readonly string[] _topics;
    
    /// <summary>
    /// Equality compares the Topics array by reference, so two messages holding equal topic lists
    /// in different arrays are not equal.
    /// </summary>
    protected override Type EqualityContract => typeof(MqttTopicsMessage<T>);

    /// <summary>
    /// Constructs a message that has an MQTT topics array.
    /// </summary>
    /// <param name="correlationId">The unique message ID (GUID) associated with the message to be sent.</param>
    /// <param name="topics">The array of topics of the message.</param>
    /// <exception cref="ArgumentNullException"></exception>
    public MqttTopicsMessage(T correlationId, string[] topics) : base(correlationId)
    {
        // Only a null array is rejected. An empty array, and null or blank entries within it, are
        // accepted.
        ArgumentNullException.ThrowIfNull(topics);
        
        // The array is stored by reference and Topics returns that same array, so any change to it
        // is seen by every actor holding the message.
        _topics = topics;
    }

    /// <summary>
    /// Gets the array of topics to which the message is to be sent.
    /// </summary>
    public string[] Topics => _topics;
}
