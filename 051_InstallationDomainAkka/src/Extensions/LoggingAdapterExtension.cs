/*
 * Gives actors a one-line Info log entry for each message they receive, and an Error entry when a
 * file-hash validation fails. Most entries start with the correlation id in brackets, then the
 * receiver name, the message's runtime type name and the sender's actor path name, followed by
 * fields for that kind of message. The compiler picks the overload from the argument's declared
 * type, so a message passed as a base type gets the less detailed line. Template arguments fill
 * the placeholders in order, so a new field must be added at the same position in the template and
 * in the argument list.
 */
using System.Diagnostics.CodeAnalysis;
using Akka.Actor;
using Akka.Event;
using InstallationDomain.Akka.Features.Hashing.Messages.Commands;
using InstallationDomain.Akka.Features.Installation.Features.Installation.Messages.Events;
using InstallationDomain.Akka.Features.Installation.Messages.Commands;
using InstallationDomain.Akka.Features.Installation.Messages.Events;
using InstallationDomain.Akka.Features.Metadata.Messages.Events;
using InstallationDomain.Akka.Messages.Contract;
using InstallationDomain.Akka.Messages.Events.Contract;
using Ixdalin.Foundation;
using Ixdalin.Foundation.Akka.Events;

namespace InstallationDomain.Akka.Extensions;

[ExcludeFromCodeCoverage]
public static class LoggingAdapterExtension
{
    /// <summary>
    /// Fallback for any correlated message; it logs no payload fields.
    /// </summary>
    public static void ReceiveMessageInfo<T>(this ILoggingAdapter log, string receiver, MessageIdentifiable<T> msg, IActorRef sender)
        => log.Info(
            "[{CorrelationId}] [{ReceiverName}] Received message {msgType} from actor {Name}",
            msg.CorrelationId, receiver, msg.GetType().Name, sender.Path.Name);

    /// <summary>
    /// Same as the fallback, but also logs the receiving actor's current behavior name.
    /// </summary>
    public static void ReceiveMessageInfo<T>(this ILoggingAdapter log, string receiver, MessageIdentifiable<T> msg, IActorRef sender, string behavior)
        => log.Info(
            "[{CorrelationId}] [{ReceiverName}] [{Behavior}] Received message {msgType} from actor {Name}",
            msg.CorrelationId, receiver, behavior, msg.GetType().Name, sender.Path.Name);

    /// <summary>
    /// Also logs the component name carried by component-scoped messages.
    /// </summary>
    public static void ReceiveMessageInfo<T>(this ILoggingAdapter log, string receiver, MessageComponentIdentifiable<T> msg, IActorRef sender)
        => log.Info(
            "[{CorrelationId}] [{ReceiverName}] Received message {msgType} from actor {Name} > Component: {ComponentName}",
            msg.CorrelationId, receiver, msg.GetType().Name, sender.Path.Name, msg.ComponentName);

    /// <summary>
    /// Logs the outcome as two booleans, so a success shows "Ok: True | Error: False"; the payload
    /// itself is not written.
    /// </summary>
    public static void ReceiveMessageInfo<T, TOk, TError>(this ILoggingAdapter log, string receiver, MappedEventResult<T, TOk, TError> msg, IActorRef sender)
        => log.Info(
            "[{CorrelationId}] [{ReceiverName}] Received message {msgType} from actor {Name} > Ok: {Ok} | Error: {Error}",
            msg.CorrelationId, receiver, msg.GetType().Name, sender.Path.Name, msg.Outcome.IsOk, msg.Outcome.IsError);

    /// <summary>
    /// The status is logged through its Name.
    /// </summary>
    public static void ReceiveMessageInfo(this ILoggingAdapter log, string receiver, MetadataExtracted msg, IActorRef sender)
        => log.Info(
            "[{CorrelationId}] [{ReceiverName}] Received message {msgType} from actor {Name} > Status: {Status}",
            msg.CorrelationId, receiver, msg.GetType().Name, sender.Path.Name, msg.Status.Name);

    public static void ReceiveMessageInfo(this ILoggingAdapter log, string receiver, MetadataProcessed msg, IActorRef sender)
        => log.Info(
            "[{CorrelationId}] [{ReceiverName}] Received message {msgType} from actor {Name} > Status: {Status}",
            msg.CorrelationId, receiver, msg.GetType().Name, sender.Path.Name, msg.Status.Name);
    public static void ReceiveMessageInfo(this ILoggingAdapter log, string receiver, InstallCommandValidated msg, IActorRef sender)
        => log.Info(
            "[{CorrelationId}] [{ReceiverName}] Received message {msgType} from actor {Name} > Status: {Status}",
            msg.CorrelationId,
            receiver,
            msg.GetType().Name,
            sender.Path.Name,
            msg.Status.Name);

    public static void ReceiveMessageInfo(this ILoggingAdapter log, string receiver, MetadataDownloaded msg, IActorRef sender)
        => log.Info(
            "[{CorrelationId}] [{ReceiverName}] Received message {msgType} from actor {Name} > Status: {Status}",
            msg.CorrelationId,
            receiver,
            msg.GetType().Name,
            sender.Path.Name,
            msg.Status.Name);

    /// <summary>
    /// Validation is passed as an object, so the logged text depends on how its type formats
    /// itself.
    /// </summary>
    public static void ReceiveMessageInfo(this ILoggingAdapter log, string receiver, ComponentInstallationValidated msg, IActorRef sender)
        => log.Info(
            "[{CorrelationId}] [{ReceiverName}] Received message {msgType} from actor {Name} > Validation: {Validation}",
            msg.CorrelationId, receiver, msg.GetType().Name, sender.Path.Name, msg.Validation);

    /// <summary>
    /// The cast to Enumeration makes Name available; a Status value of any other type throws
    /// InvalidCastException here instead of being logged.
    /// </summary>
    public static void ReceiveMessageInfo(this ILoggingAdapter log, string receiver, InstallationStatusChanged msg, IActorRef sender)
        => log.Info(
            "[{CorrelationId}] [{ReceiverName}] Received message {msgType} from actor {Name} > OperationCorrelationId : {OperationCorrelationId} | Status: {Status}",
            msg.CorrelationId, receiver, msg.GetType().Name, sender.Path.Name,
            msg.OperationCorrelationId, ((Enumeration)msg.Status).Name);

    /// <summary>
    /// Logs the command type next to the operation correlation id, which links the command to the
    /// operation it belongs to.
    /// </summary>
    public static void ReceiveMessageInfo(this ILoggingAdapter log, string receiver, SelreDorCommand msg, IActorRef sender)
        => log.Info(
            "[{CorrelationId}] [{ReceiverName}] Received message {msgType} from actor {Name} > OperationCorrelationId : {OperationCorrelationId} | CommandType: {Command}",
            msg.CorrelationId, receiver, msg.GetType().Name, sender.Path.Name, msg.OperationCorrelationId, msg.Command);

    /// <summary>
    /// A ReceiveTimeout carries no correlation id, so the caller passes the id of the request it
    /// was waiting on.
    /// </summary>
    public static void ReceiveMessageInfo(this ILoggingAdapter log, string receiver, ReceiveTimeout msg, IActorRef sender, Guid correlationId, string behavior)
        => log.Info(
            "[{CorrelationId}] [{ReceiverName}] [{Behavior}] Received message {msgType} from actor {Name}",
            correlationId, receiver, behavior, msg.GetType().Name, sender.Path.Name);

    /// <summary>
    /// This message has no correlation id, so the line starts at the receiver name.
    /// </summary>
    public static void ReceiveMessageInfo(this ILoggingAdapter log, string receiver, ProcessSequenceExecuted msg, IActorRef sender)
            => log.Info(
                "[{ReceiverName}] Received message {msgType} from actor {Name}",
                receiver, msg.GetType().Name, sender.Path.Name);

    /// <summary>
    /// The type name comes from nameof, so a subtype of ValidateFileHash is still logged under the
    /// base name. The exception is passed first so its details are attached to the entry.
    /// </summary>
    public static void ReceiveMessageError(this ILoggingAdapter log, Exception cause, string receiver, ValidateFileHash msg)
        => log.Error(cause, "[{CorrelationId}] [{ReceiverName}] Error processing message {msgType}", msg.CorrelationId, receiver, nameof(ValidateFileHash));
}
