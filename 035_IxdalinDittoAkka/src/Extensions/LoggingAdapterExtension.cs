/*
 * Gives actors one overloaded ReceiveMessageInfo call that writes a single Info line per incoming
 * message, tagged with correlation id, receiving actor name, message type name and the sender's
 * path name. The compile-time type of the message picks the overload, and with it which extra
 * fields are logged.
 */
namespace Ixdalin.Ditto.Akka.Extensions;

using global::Akka.Actor;
using global::Akka.Event;
using System.Diagnostics.CodeAnalysis;

using Messages.Commands.Contract;
using Messages.Events.Contract;

[ExcludeFromCodeCoverage]
public static class LoggingAdapterExtension
{
    public static void ReceiveMessageInfo(this ILoggingAdapter log, string receiver, MapToDitto msg, IActorRef sender)
    {
        log.Info("[{CorrelationId}] [{ReceiverName}] Received message {msgType} from actor {Name} > ThingId: {ThingId}", msg.CorrelationId, receiver, msg.GetType().Name, sender.Path.Name, msg.ThingId);
    }

    /// <summary>
    /// Messages derived from MapToDittoWithProviderId, such as MapDeviceHealthStateProperty, bind
    /// here and also log ProviderId.
    /// </summary>
    public static void ReceiveMessageInfo(this ILoggingAdapter log, string receiver, MapToDittoWithProviderId msg, IActorRef sender)
    {
        log.Info("[{CorrelationId}] [{ReceiverName}] Received message {msgType} from actor {Name} > ThingId: {ThingId} | ProviderId: {ProviderId}", msg.CorrelationId, receiver, msg.GetType().Name, sender.Path.Name, msg.ThingId, msg.ProviderId);
    }

    /// <summary>
    /// Only the shared fields are logged for this message type.
    /// </summary>
    public static void ReceiveMessageInfo(this ILoggingAdapter log, string receiver, MapFromDitto msg, IActorRef sender)
    {
        log.Info("[{CorrelationId}] [{ReceiverName}] Received message {msgType} from actor {Name}", msg.CorrelationId, receiver, msg.GetType().Name, sender.Path.Name);
    }

    /// <summary>
    /// Logs only the IsOk and IsError flags of the outcome, never the value or error itself.
    /// </summary>
    public static void ReceiveMessageInfo<TOk, TError>(this ILoggingAdapter log, string receiver, MappedEvent<TOk, TError> msg, IActorRef sender)
    {
        log.Info("[{CorrelationId}] [{ReceiverName}] Received message {msgType} from actor {Name} > OK: {Ok} | Error: {Error}", msg.CorrelationId, receiver, msg.GetType().Name, sender.Path.Name, msg.Outcome.IsOk, msg.Outcome.IsError);
    }
}
