/*
 * Writes one Info log line when an actor receives a message. The line holds the correlation id in
 * brackets, the receiver name, the message's runtime type name and the sender actor's path name.
 * The overloads for specific message types append fields taken from that message. C# chooses the
 * overload by the argument's compile-time type, so a call with a MapAppInfo or a MappedAppInfo
 * uses its own overload, while other identifiable messages use the generic one.
 */
using System.Diagnostics.CodeAnalysis;
using Akka.Actor;
using Akka.Event;
using Ixdalin.Scoop.Akka.Features.Apps.Messages.Commands;
using Ixdalin.Scoop.Akka.Features.Apps.Messages.Events;
using Ixdalin.Foundation.Akka.Events;
using Ixdalin.Scoop.Akka.Features.Manifest.Messages.Commands;
using Ixdalin.Scoop.Akka.Messages.Contract;


namespace Ixdalin.Scoop.Akka.Extensions;

[ExcludeFromCodeCoverage]
public static class LoggingAdapterExtension
{
    public static void ReceiveMessageInfo<T>(this ILoggingAdapter log, string receiver, MessageIdentifiable<T> msg, IActorRef sender) =>
        log.Info("[{CorrelationId}] [{ReceiverName}] Received message {msgType} from actor {Name}",
            msg.CorrelationId, receiver, msg.GetType().Name, sender.Path.Name);
    
    public static void ReceiveMessageInfo(this ILoggingAdapter log, string receiver,  MapAppInfo msg, IActorRef sender) =>
        log.Info("[{CorrelationId}] [{ReceiverName}] Received message {msgType} from actor {Name} > AppName: {AppName} ",
            msg.CorrelationId, receiver, msg.GetType().Name, sender.Path.Name, msg.AppName);

    /// <summary>
    /// The template's placeholders are filled in order, so the two trailing slots receive the
    /// outcome's IsOk and IsError flags.
    /// </summary>
    public static void ReceiveMessageInfo(this ILoggingAdapter log, string receiver, MappedAppInfo msg, IActorRef sender) =>
        log.Info(
            "[{CorrelationId}] [{ReceiverName}] Received message {msgType} from actor {Name} > Ok: {AppName} | Error : {Path}",
            msg.CorrelationId, receiver, msg.GetType().Name, sender.Path.Name, msg.Outcome.IsOk, msg.Outcome.IsError);

    /// <summary>
    /// This message carries a RequesterId instead of a CorrelationId, and that id is logged in the
    /// correlation slot.
    /// </summary>
    public static void ReceiveMessageInfo(this ILoggingAdapter log, string receiver,  ProcessSequenceExecuted msg, IActorRef sender ) =>
        log.Info("[{CorrelationId}] [{ReceiverName}] Received message {msgType} from actor {Name}", 
            msg.RequesterId, receiver, msg.GetType().Name, sender.Path.Name);

    public static void ReceiveMessageInfo(this ILoggingAdapter log, string receiver,  ValidateManifestsRepository msg, IActorRef sender) =>
        log.Info(
            "[{CorrelationId}] [{ReceiverName}] Received message {msgType} from actor {Name} > RepositoryPath: {RepositoryPath}",
            msg.CorrelationId, receiver, msg.GetType().Name, sender.Path.Name, msg.RepositoryPath);
    
    public static void ReceiveMessageInfo(this ILoggingAdapter log, string receiver,  MapManifestInfo msg, IActorRef sender) =>
        log.Info(
            "[{CorrelationId}] [{ReceiverName}] Received message {msgType} from actor {Name} > AppName : {AppName} | Key : {Key}",
            msg.CorrelationId, receiver, msg.GetType().Name, sender.Path.Name, msg.AppName, msg.Keys);
}
