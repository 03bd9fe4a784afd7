/*
 * Extension methods on Akka's ILoggingAdapter that log received actor messages, each entry
 * prefixed with the message's correlation id in brackets. The message type is read at runtime from
 * the object, so a derived record logs its own concrete name, and the sender appears as its actor
 * path name. Variants add a receiver name, a free-text note or a behaviour label; one overload
 * takes a raw Guid and type name when no message object is at hand.
 */
using System.Diagnostics.CodeAnalysis;
using Akka.Actor;
using Akka.Event;
using SelreDor.UI.CrossCutting.Messages.Contract;

namespace SelreDor.UI.CrossCutting.Extensions;

[ExcludeFromCodeCoverage]
public static class LoggingAdapterExtension
{
    //Message ReceiveMethods
    public static void ReceiveMessageInfo<T>(this ILoggingAdapter log, string receiver, MessageIdentifiable<T> msg, IActorRef sender)
    {
        log.Info("[{CorrelationId}] [{ReceiverName}] Received message {msgType} from actor {Name}", msg.CorrelationId, receiver, msg.GetType().Name, sender.Path.Name);
    }

    /// <summary>
    /// Same template as ReceiveMessageInfo but at Debug level, so it is written only when Debug
    /// logging is enabled.
    /// </summary>
    public static void ReceiveMessageDebug<T>(this ILoggingAdapter log, string receiver, MessageIdentifiable<T> msg, IActorRef sender)
    {
        log.Debug("[{CorrelationId}] [{ReceiverName}] Received message {msgType} from actor {Name}", msg.CorrelationId, receiver, msg.GetType().Name, sender.Path.Name);
    }

    //Methods
    public static void Info(this ILoggingAdapter log, MessageIdentifiable<Guid> msg, IActorRef sender)
    {
        log.Info("[{CorrelationId}] Received message {msgType} from actor {Name}", msg.CorrelationId, msg.GetType().Name, sender.Path.Name);
    }

    public static void Info(this ILoggingAdapter log, MessageIdentifiable<Guid> msg, IActorRef sender, string message)
    {
        log.Info("[{CorrelationId}] Received message {msgType} from actor {Name} - {message}", msg.CorrelationId, msg.GetType().Name, sender.Path.Name, message);
    }

    public static void Info(this ILoggingAdapter log, Guid correlationId, string msgType, IActorRef sender, string message)
    {
        log.Info("[{CorrelationId}] Received message {msgType} from actor {Name} - {message}", correlationId, msgType, sender.Path.Name, message);
    }

    public static void Info(this ILoggingAdapter log, MessageIdentifiable<Guid> msg, IActorRef sender, string behaviour, string message)
    {
        log.Info("[{CorrelationId}] Received message {msgType} from actor {Name} - Behaviour => {behaviour} - {message}", msg.CorrelationId, msg.GetType().Name, sender.Path.Name, behaviour, message);
    }
}
