namespace Ixdalin.M2Mqtt.Akka.Messages.Contract;

/// <summary>
/// Generic MqttTopicMessage
/// </summary>
/// <typeparam name="T"></typeparam>
/// <param name="correlationId">The unique message ID (GUID) associated with the message to be sent.</param>
/// <param name="topic">The topic on which the message is to be sent.</param>
public abstract record MqttTopicMessage<T> : MessageIdentifiable<T>
{
    /// <summary>
    /// The topic.
    /// </summary>
    private readonly string _topic;

    protected override Type EqualityContract => typeof(MqttTopicMessage<T>);
    
    /// <summary>
    /// Constructs a message that has an MQTT topic.
    /// </summary>
    /// <param name="correlationId">The ID correlate messages to responses.</param>
    /// <param name="topic">The topic of the message.</param>
    /// <exception cref="ArgumentNullException"></exception>
    public MqttTopicMessage(T correlationId, string topic) : base(correlationId)
    {
        // A null topic throws ArgumentNullException naming the topic parameter.
        ArgumentNullException.ThrowIfNull(topic);
        
        // Empty or whitespace-only topics also throw ArgumentNullException, but without a
        // parameter name.
        if (string.IsNullOrWhiteSpace(topic)) 
        {
            throw new ArgumentNullException();
        }

        // The topic is kept exactly as given; it is neither trimmed nor checked for wildcard
        // characters.
        _topic = topic;
    }

    /// <summary>
    /// Gets the topic on which the message is to be sent.
    /// </summary>
    public string Topic => _topic;
}
