/*
 * Extension methods on Akka's ILoggingAdapter that write one Info line for each received message
 * in a shared shape: correlation id, receiver name, optional behavior, message type name and
 * sender actor name. The generic overloads accept any MessageIdentifiable message. The non-generic
 * ones add a status name or outcome flags for specific events. An exact type match beats the
 * conversion to the generic base, so a call with a statically typed ConnectionStatusUpdated,
 * DeviceUnregistered, RegistrationStatusUpdated or RemoteInfoMapped uses the detailed overload
 * with the same parameter list.
 */
using System.Diagnostics.CodeAnalysis;
using Akka.Actor;
using Akka.Event;
using Ixdalin.CloudConnector.Akka.Features.Connection.Messages.Events;
using Ixdalin.CloudConnector.Akka.Features.Register.Messages.Events;
using Ixdalin.CloudConnector.Akka.Features.RemoteInfo.Messages.Events;
using Ixdalin.CloudConnector.Akka.Messages.Contract;

namespace Ixdalin.CloudConnector.Akka.Extensions;

[ExcludeFromCodeCoverage]
public static class LoggingAdapterExtension
{
    public static void ReceiveMessageInfo<T>(this ILoggingAdapter log, string receiver, MessageIdentifiable<T> msg,
        IActorRef sender)
    {
        // Arguments fill the named placeholders by position, so their order must follow the
        // template: id, receiver, type, sender.
        log.Info("[{CorrelationId}] [{ReceiverName}] Received message {msgType} from actor {Name}", msg.CorrelationId, receiver,
            msg.GetType().Name, sender.Path.Name);
    }
    
    public static void ReceiveMessageInfo<T>(this ILoggingAdapter log, string receiver, MessageIdentifiable<T> msg,
        IActorRef sender, string behavior)
    {
        // Behavior is third here to match where its placeholder sits, and it logs whatever text
        // the caller passes.
        log.Info("[{CorrelationId}] [{ReceiverName}] [{Behavior}] Received message {msgType} from actor {Name}", msg.CorrelationId, receiver,
            behavior, msg.GetType().Name, sender.Path.Name);
    }

    public static void ReceiveMessageInfo(this ILoggingAdapter log, string receiver, ConnectionStatusUpdated msg,
        IActorRef sender)
    {
        // Logs Status.Name instead of the whole status object.
        log.Info("[{CorrelationId}] [{ReceiverName}] Received message {msgType} from actor {Name} > Status : {status}",
            msg.CorrelationId,
            receiver, msg.GetType().Name, sender.Path.Name, msg.Status.Name);
    }
    
    public static void ReceiveMessageInfo(this ILoggingAdapter log, string receiver, DeviceUnregistered msg,
        IActorRef sender)
    {
        log.Info("[{CorrelationId}] [{ReceiverName}] Received message {msgType} from actor {Name} > Status : {status}",
            msg.CorrelationId,
            receiver, msg.GetType().Name, sender.Path.Name, msg.Status.Name);
    }

    public static void ReceiveMessageInfo(this ILoggingAdapter log, string receiver,
        RegistrationStatusUpdated msg,
        IActorRef sender, string behavior)
    {
        // Combines the behavior label with the status name for registration events.
        log.Info(
            "[{CorrelationId}] [{ReceiverName}] [{Behavior}] Received message {msgType} from actor {Name} > Status : {status}",
            msg.CorrelationId,
            receiver, behavior, msg.GetType().Name, sender.Path.Name, msg.Status.Name);
    }

    public static void ReceiveMessageInfo(this ILoggingAdapter log, string receiver, RemoteInfoMapped msg,
        IActorRef sender)
    {
        // Logs the outcome's IsOk and IsError flags instead of its content.
        log.Info("[{CorrelationId}] [{ReceiverName}] Received message {msgType} from actor {Name} > IsOk : {ok} | IsError : {error}",
            msg.CorrelationId,
            receiver, msg.GetType().Name, sender.Path.Name, msg.Outcome.IsOk, msg.Outcome.IsError);
    }
    
    public static void ReceiveMessageInfo(this ILoggingAdapter log, string receiver, ReceiveTimeout msg,
        IActorRef sender, string customMessage)
    {
        // ReceiveTimeout is Akka's own message and has no correlation id, so this template starts
        // with the receiver name and ends with text from the caller.
        log.Info("[{ReceiverName}] Received message {msgType} from actor {Name} > {customMessage}"
            , receiver,
            msg.GetType().Name, sender.Path.Name, customMessage);
    }
}
