using Ixdalin.M2Mqtt.Akka.Messages.Contract;
using System;
using System.Text;

namespace Ixdalin.M2Mqtt.Akka.Messages.Events;

/// <summary>
/// Event Message containing the MQTT subscribed message instance.
/// </summary>
/// <param name="correlationId">The unique message ID (GUID) associated with the message to be sent.</param>
/// <param name="topic">The name</param>
/// <param name="body">A single published message subscribed to a topic</param>
public record MqttBodyMessage : MqttTopicMessage<Guid>, IEquatable<MqttBodyMessage>
{
    /// <summary>
    /// The array is stored and returned by reference, not copied, so changing it after sending
    /// changes the message every holder sees.
    /// </summary>
    private readonly byte[] _body;

    /// <summary>
    /// Record equality compares _body by reference. Two messages with identical bytes in different
    /// arrays are unequal, even when both are built from the same string.
    /// </summary>
    protected override Type EqualityContract => typeof(MqttBodyMessage);

    /// <summary>
    /// Construct an instance of this message class
    /// </summary>
    /// <param name="correlationId">The unique message ID (GUID) associated with the message to be sent.</param>
    /// <param name="topic">The name of the topic afor which the body will be published.</param>
    /// <param name="body">A single published message to be published on a topic</param>
    public MqttBodyMessage(Guid correlationId, string topic, byte[] body) : base(correlationId, topic) => _body = body;

    /// <summary>
    /// Convenience constructor for the above
    /// </summary>
    /// <param name="correlationId">The unique message ID (GUID) associated with the message to be sent.</param>
    /// <param name="topic">The name of the topic afor which the body will be published.</param>
    /// <param name="body">UTF-8 encoded string to be published on a topic</param>
    public MqttBodyMessage(Guid correlationId, string topic, string body) : this(correlationId, topic, Encoding.UTF8.GetBytes(body)) { }
    
    /// <summary>
    /// Gets the body.
    /// </summary>
    public byte[] Body => _body;
}
