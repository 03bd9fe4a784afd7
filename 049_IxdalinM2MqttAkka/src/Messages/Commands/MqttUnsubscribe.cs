using Akka.Actor;
using Ixdalin.M2Mqtt.Akka.Messages.Contract;
using System;
namespace Ixdalin.M2Mqtt.Akka.Messages.Commands;
/// <summary>
///   Unsubscribes from topics
/// </summary>
/// <param name="correlationId">Specifies the CorrelationId of this request.</param>
/// <param name="topics">
///   A list of topics to unsubscribe from
/// </param>
/// <param name="Subscriber">A subscriber to check its subscription</param>
public sealed record MqttUnsubscribe(Guid correlationId,
                                     string[] topics,
                                     IActorRef Subscriber) :
  MqttTopicsMessage<Guid>(correlationId, topics)
{
  public MqttUnsubscribe(IActorRef subscriber, string[] topics) : this(Guid.NewGuid(), topics, subscriber)
  {
  }

  public MqttUnsubscribe(Guid correlationId, string[] topics) : this(correlationId, topics, null)
  {
  }
}
