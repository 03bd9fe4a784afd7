using Akka.Actor;
using Ixdalin.M2Mqtt.Akka.Messages.Contract;
using System;
using System.Text;

namespace Ixdalin.M2Mqtt.Akka.Messages.Commands;

/// <summary>
/// Publishes a message to Mqtt
/// </summary>
/// <param name="CorrelationID">Specifies the CorrelationId of this request.</param>
/// <param name="Topic">The topic for message</param>
/// <param name="Body">The content of the message</param>
/// <param name="QoS">
/// The requested Quality of Service for this subscription.
/// Not all brokers support QOS 1 or 2
///</param>
/// <param name="Retain">Retain the message in the topic</param>
public sealed record MqttPublish : MqttTopicQoSMessage<Guid>
{
 

  /// <summary>
  /// The body array is stored as given, not copied.
  /// </summary>
  public MqttPublish(Guid correlationId, string topic, byte[] body, byte qos, bool retain)
    : base(correlationId, topic, qos)
  {
    ArgumentNullException.ThrowIfNull(retain,nameof(retain));
    this.Body = body;
    this.Retain= retain;
  }

  /// <summary>
  /// Text bodies are encoded as UTF-8, so a character such as "é" takes two bytes in Body; a null
  /// string throws before the other constructor runs.
  /// </summary>
  public MqttPublish(Guid correlationId, string topic, string body, byte qos, bool retain) 
    : this(correlationId, topic, Encoding.UTF8.GetBytes(body), qos, retain)
  {
  }

  public MqttPublish(Guid correlationId, string topic, byte[] body, byte qos) : this(correlationId, topic, body, qos, false)
  {
  }

  public MqttPublish(string topic, byte[] body, byte qos, bool retain) : this(Guid.NewGuid(), topic, body, qos, retain)
  {
  }

  public byte[] Body { get; }
  public bool Retain { get; }
}
