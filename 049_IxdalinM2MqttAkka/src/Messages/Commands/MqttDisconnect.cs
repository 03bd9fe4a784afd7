/*
 * Disconnect request keyed by a correlation id; the parameterless constructor generates a fresh
 * Guid.
 */
using Akka.Actor;
using Ixdalin.M2Mqtt.Akka.Messages.Contract;
using System;
namespace Ixdalin.M2Mqtt.Akka.Messages.Commands;
public sealed record MqttDisconnect(Guid correlationId) : MessageIdentifiable<Guid>(correlationId)
{
  public MqttDisconnect() : this(Guid.NewGuid())
  {
  }
}
