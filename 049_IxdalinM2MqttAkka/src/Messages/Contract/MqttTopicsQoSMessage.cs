namespace Ixdalin.M2Mqtt.Akka.Messages.Contract;

/// <summary>
/// Generic MqttTopicsQoSMessage<br/>
/// It extends <see cref="MqttTopicsMessage{T}"/> to include a byte array of QoSes (Quality-of-Services that correspond to the array of topics) 
/// </summary>
/// <typeparam name="T"></typeparam>
public abstract record MqttTopicsQoSMessage<T> : MqttTopicsMessage<T>
{
    /// <summary>
    /// The byte array of QoS levels corresponding to the array of topics within <see cref="MqttTopicsMessage{T}"/>
    /// </summary>
    private readonly byte[] _qos;
    
    /// <summary>
    /// Equality compares the QoS array by reference, in the same way as Topics.
    /// </summary>
    protected override Type EqualityContract => typeof(MqttTopicsQoSMessage<T>);

    /// <summary>
    /// Constructs a message that has an array of Mqtt topics and qualities-of-services (QoSes).
    /// </summary>
    /// <param name="correlationId">The correlation ID of the message.</param>
    /// <param name="topics">The array of topics of the message.</param>
    /// <param name="qos">The QoSes.</param>
    /// <exception cref="ArgumentNullException"></exception>
    public MqttTopicsQoSMessage(T correlationId, string[] topics, byte[] qos) : base(correlationId, topics)
    {
        // Only a null array is rejected. Its length is not compared with Topics, so callers must
        // keep the two arrays paired by index.
        ArgumentNullException.ThrowIfNull(qos);
        
        // The array is stored by reference, not copied, so later changes to it alter the message.
        _qos = qos;
    }

    /// <summary>
    /// Gets the QoSes.
    /// </summary>
    public byte[] QoS => _qos;

    public byte[] QosLevels => _qos;
}
