/*
 * Overloads of ReceiveMessageInfo each write one Info line for a received MQTT message, tagged
 * with the receiver name, the message type and the sender's path name. Where the message carries a
 * CorrelationId, it comes first in brackets. Subscription messages add the caller's current
 * behavior and a rendering of their topic list. Messages with a body add the topic and payload
 * length, and the overload is picked by the message type.
 */
using Akka.Actor;
using Akka.Event;
using Ixdalin.M2Mqtt.Akka.Messages.Commands;
using Ixdalin.M2Mqtt.Akka.Messages.Events;
using System.Diagnostics.CodeAnalysis;

namespace Ixdalin.M2Mqtt.Akka.Extensions;

[ExcludeFromCodeCoverage]
public static class LoggingAdapterExtension
{
  public static void ReceiveMessageInfo(this ILoggingAdapter log, string receiver, MqttConnect msg, IActorRef sender)
  {
    // Also records the client id being connected.
    log.Info("[{CorrelationId}] [{ReceiverName}] Received message {msgType} from actor {SenderName} > ClientId: {ClientId}", msg.CorrelationId, receiver, msg.GetType().Name, sender.Path.Name, msg.ClientId);
  }

  public static void ReceiveMessageInfo(this ILoggingAdapter log, string receiver, MqttConnected msg, IActorRef sender)
  {
    log.Info("[{CorrelationId}] [{ReceiverName}] Received message {msgType} from actor {Name}", msg.CorrelationId, receiver, msg.GetType().Name, sender.Path.Name);
  }

  public static void ReceiveMessageInfo(this ILoggingAdapter log, string receiver, MqttDisconnect msg, IActorRef sender)
  {
    // Logged without a correlation id.
    log.Info("[{ReceiverName}] Received message {msgType} from actor {Name}", receiver, msg.GetType().Name, sender.Path.Name);
  }

  public static void ReceiveMessageInfo(this ILoggingAdapter log, string receiver, MqttDisconnected msg, IActorRef sender)
  {
    log.Info("[{CorrelationId}] [{ReceiverName}] Received message {msgType} from actor {Name}", msg.CorrelationId, receiver, msg.GetType().Name, sender.Path.Name);
  }

  public static void ReceiveMessageInfo(this ILoggingAdapter log, string receiver, MqttSelfSubscribe msg, IActorRef sender, string behavior)
  {
    log.Info("[{ReceiverName}] [{Behavior}] Received message {msgType} from actor {Name} > {Topics}", receiver, behavior, msg.GetType().Name, sender.Path.Name, TopicsToString(msg.Topics));
  }

  public static void ReceiveMessageInfo(this ILoggingAdapter log, string receiver, MqttSubscribe msg, IActorRef sender, string behavior)
  {
    log.Info("[{ReceiverName}] [{Behavior}] Received message {msgType} from actor {Name} > {Topics}", receiver, behavior, msg.GetType().Name, sender.Path.Name, TopicsToString(msg.Topics));
  }

  public static void ReceiveMessageInfo(this ILoggingAdapter log, string receiver, MqttUnsubscribe msg, IActorRef sender, string behavior)
  {
    log.Info("[{ReceiverName}] [{Behavior}] Received message {msgType} from actor {Name} > {Topics}", receiver, behavior, msg.GetType().Name, sender.Path.Name, TopicsToString(msg.Topics));
  }

  public static void ReceiveMessageInfo(this ILoggingAdapter log, string receiver, MqttBodyMessage msg, IActorRef sender)
  {
    // Logs only the body length, never the payload itself.
    log.Info("[{ReceiverName}] Received message {msgType} from actor {Name} > Topic: {Topic} | Length: {Length}", receiver, msg.GetType().Name, sender.Path.Name, msg.Topic, msg.Body.Length);
  }

  public static void ReceiveMessageInfo(this ILoggingAdapter log, string receiver, MqttPublish msg, IActorRef sender)
  {
    log.Info("[{ReceiverName}] Received message {msgType} from actor {Name} > Topic: {Topic} | Length: {Length}", receiver, msg.GetType().Name, sender.Path.Name, msg.Topic, msg.Body.Length);
  }

  /// <summary>
  /// Joins topics into "Topic[i]: name" pieces separated by " | ", giving an empty string for null
  /// or empty input.
  /// </summary>
  private static string TopicsToString(string[] topics)
  {
    // The early return also keeps the slice below from running on an empty string, where dropping
    // three characters would throw.
    if(topics == null || topics.Length.Equals(0))
    {
      return string.Empty;
    }

    string result = string.Empty;

    for(int t = 0; t < topics.Length; t++)
    {
      result += $"Topic[{t}]: {topics[t]} | ";
    }

    // Drops the trailing " | " the loop leaves. For ["a","b"] the loop builds "Topic[0]: a |
    // Topic[1]: b | ", and this returns "Topic[0]: a | Topic[1]: b".
    return result[..^3];
  }
}
