using Akka.Actor;
using Ixdalin.M2Mqtt.Akka.Messages.Contract;
using System;

/// <summary>
/// Subscribes to a list of topics
/// </summary>
namespace Ixdalin.M2Mqtt.Akka.Messages.Commands;
/// <summary>
/// Unlike MqttSubscribe, this names no subscriber actor; topics and qos go unchanged to the base
/// message.
/// </summary>
public sealed record MqttSelfSubscribe(Guid correlationId,
                                       // ReSharper disable once InconsistentNaming
                                       string[] topics,
                                       byte[] qos) :
  MqttTopicsQoSMessage<Guid>(correlationId, topics, qos)

{
  public MqttSelfSubscribe(string[] topics, byte[] qos) : this(Guid.NewGuid(), topics, qos)
  {
  }
}
