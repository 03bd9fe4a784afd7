/*
 * Writes one Info line per received message, prefixed with the correlation id and the receiving
 * actor's name, so log lines from one request can be grouped. The second overload adds a behavior
 * tag. The third logs the Ok and Error flags of a mapped result.
 */
using System.Diagnostics.CodeAnalysis;

using Akka.Actor;
using Akka.Event;

using DIP.Akka.Messages.Contract;
using DIP.Akka.Messages.Contract.Events;

namespace DIP.Akka.Extensions;

[ExcludeFromCodeCoverage]
public static class LoggingAdapterExtension
{
    public static void ReceiveMessageInfo<T>(
        this ILoggingAdapter log,
        string receiver,
        MessageIdentifiable<T> msg,
        IActorRef sender)
    {
        // Values fill the placeholders by position, so the arguments must follow the order of the
        // template.
        log.Info("[{CorrelationId}] [{ReceiverName}] Received message {msgType} from actor {Name}",
            msg.CorrelationId,
            receiver,
            msg.GetType().Name,
            sender.Path.Name);
    }

    public static void ReceiveMessageInfo<T>(
        this ILoggingAdapter log,
        string receiver,
        MessageIdentifiable<T> msg,
        IActorRef sender,
        string behavior)
    {
        log.Info("[{CorrelationId}] [{ReceiverName}] [{Behavior}] Received message {msgType} from actor {Name}",
            msg.CorrelationId,
            receiver,
            behavior,
            msg.GetType().Name,
            sender.Path.Name);
    }

    public static void ReceiveMessageInfo<T, TOk, TError>(
        this ILoggingAdapter log,
        string receiver,
        MappedEventResult<T, TOk, TError> msg,
        IActorRef sender)
    {
        log.Info("[{CorrelationId}] [{ReceiverName}] Received message {msgType} from actor {Name} > Ok: {Ok} | Error: {Error}",
            msg.CorrelationId,
            receiver,
            msg.GetType().Name,
            sender.Path.Name,
            msg.Outcome.IsOk,
            msg.Outcome.IsError);
    }
}
