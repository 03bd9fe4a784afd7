using Akka.Actor;
using Ixdalin.M2Mqtt.Akka.Messages.Contract;
using System;
namespace Ixdalin.M2Mqtt.Akka.Messages.Commands;

/// <summary>
/// Subscribes to a list of topics
/// </summary>
/// <param name="correlationId">Specifies the CorrelationId of this request.</param>
/// <param name="topics">A list of topics to subscribe to</param>
/// <param name="QoS">
/// The requested Quality of Service for this subscription.
/// Not all brokers support QOS 1 or 2. 
/// </param>
/// <param name="Subscriber">
/// The mqttSubscriber that will be notified 
/// of all published messages of the topics. 
/// </param>
public sealed record MqttSubscribe(Guid correlationId,
                                   // ReSharper disable once InconsistentNaming
                                   string[] topics,
                                   byte[] QoS,
                                   IActorRef Subscriber) :
  MqttTopicsQoSMessage<Guid>(correlationId, topics, QoS)

{
  public MqttSubscribe(IActorRef subscriber, string[] topics, byte[] qos) : this(Guid.NewGuid(), topics, qos, subscriber)
  {
  }
}
