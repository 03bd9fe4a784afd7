/*
 * Writes one info log line per received message, tagged with the correlation id, the receiving
 * actor's name, the message type and the sender's path name. For arguments statically typed as
 * HttpRequest or HttpRequestExecuted, the more specific overload is chosen and adds the verb and
 * URL, or the ok and error flags of the result.
 */
using Akka.Actor;
using Akka.Event;
using Ixdalin.Http.Akka.Messages.Commands;
using Ixdalin.Http.Akka.Messages.Contract;
using Ixdalin.Http.Akka.Messages.Events;
using System.Diagnostics.CodeAnalysis;

namespace Ixdalin.Http.Akka.Extensions;

[ExcludeFromCodeCoverage]
public static class LoggingAdapterExtension
{
    public static void ReceiveMessageInfo<T>(this ILoggingAdapter log, string receiver, MessageIdentifiable<T> msg, IActorRef sender)
    {
        log.Info(
            "[{CorrelationId}] [{ReceiverName}] Received message {msgType} from actor {Name}", 
            msg.CorrelationId, receiver, msg.GetType().Name, sender.Path.Name);
    }
    
    public static void ReceiveMessageInfo(this ILoggingAdapter log, string receiver, HttpRequest msg, IActorRef sender)
    {
        log.Info(
            "[{CorrelationId}] [{ReceiverName}] Received message {msgType} from actor {Name} > Http Request: {Request}, URL: {URL}",
            msg.CorrelationId, receiver, msg.GetType().Name, sender.Path.Name, msg.Request, msg.URL);
    }
    
    public static void ReceiveMessageInfo(this ILoggingAdapter log, string receiver, HttpRequestExecuted msg, IActorRef sender)
    {
        log.Info(
            "[{CorrelationId}] [{ReceiverName}] Received message {msgType} from actor {Name} > IsOk: {Ok}, IsError: {Error}",
            msg.CorrelationId, receiver, msg.GetType().Name, sender.Path.Name, msg.Response.IsOk, msg.Response.IsError);
    }
}
