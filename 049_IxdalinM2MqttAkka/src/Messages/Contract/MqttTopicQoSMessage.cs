namespace Ixdalin.M2Mqtt.Akka.Messages.Contract;

/// <summary>
/// Generic MqttTopicQoSMessage<br/>
/// This class extends <see cref="MqttTopicMessage{T}"/> to include a QoS.
/// </summary>
/// <typeparam name="T"></typeparam>
public abstract record MqttTopicQoSMessage<T> : MqttTopicMessage<T>
{
    /// <summary>
    /// The QoS level.
    /// </summary>
    private readonly byte _qos;
    
    /// <summary>
    /// Equality includes this type, so two messages with the same ID and topic but different
    /// concrete types are not equal.
    /// </summary>
    protected override Type EqualityContract => typeof(MqttTopicQoSMessage<T>);

    /// <summary>
    /// Constructs a message that has an MQTT topic and QoS 
    /// </summary>
    /// <param name="correlationId">The unique message ID (GUID) associated with the message to be sent.</param>
    /// <param name="topic">The topic of the message.</param>
    /// <param name="qos">The QoS level.</param>
    /// <exception cref="ArgumentNullException"></exception>
    public MqttTopicQoSMessage(T correlationId, string topic, byte qos) : base(correlationId, topic)
    {
        // qos is a byte value type, so it is boxed for this check and never null.
        ArgumentNullException.ThrowIfNull(qos);
         
        // Any byte value is accepted here; nothing limits it to a particular range before it
        // reaches the client.
        _qos = qos;
    }

    /// <summary>
    /// Gets the QoS level.
    /// </summary>
    public byte QoS => _qos;
}
