/*
 * Writes an info log entry when an actor receives a message, tagging it with the message's
 * correlation id (plus execution id for process commands), the receiver name, the message type
 * name and the sender's actor path name; the overload is picked by the message's static type.
 */
using System.Diagnostics.CodeAnalysis;
using Akka.Actor;
using Akka.Event;
using Ixdalin.WindowsPlatform.Akka.Messages.Commands.Contract;

namespace Ixdalin.WindowsPlatform.Akka.Extensions;

[ExcludeFromCodeCoverage]
public static class LoggingAdapterExtension
{
    public static void ReceiveMessageInfo(this ILoggingAdapter log, string receiver, MapData msg,
        IActorRef sender)
    {
        log.Info("[{CorrelationId}] [{ReceiverName}] Received message {msgType} from actor {Name}", msg.CorrelationId,
            receiver, msg.GetType().Name, sender.Path.Name);
    }

    public static void ReceiveMessageInfo(this ILoggingAdapter log, string receiver, ProcessCommand msg,
        IActorRef sender)
    {
        // sender.Path.Name is only the last segment of the sender's actor path, not the full path.
        log.Info("[{CorrelationId}] [{ExecutionId}] [{ReceiverName}] Received message {msgType} from actor {Name}",
            msg.CorrelationId, msg.ExecutionId, receiver, msg.GetType().Name, sender.Path.Name);
    }
}
