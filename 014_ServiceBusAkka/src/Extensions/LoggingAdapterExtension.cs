/*
 * Info-level helpers that actors call when a message arrives. Each writes one structured line that
 * starts with the message's correlation id and the receiving actor's name, then gives the message
 * type and the sender's path name. The overloads are chosen by message type and add extra fields:
 * outcome flags for mapped results, or installation correlation id with status or metadata URL.
 */
namespace ServiceBus.Akka.Extensions;

using System.Diagnostics.CodeAnalysis;

using global::Akka.Actor;
using global::Akka.Event;

using ServiceBus.Akka.Features.Subscription.Messages.Commands;
using ServiceBus.Akka.Features.Subscription.Messages.Events;
using ServiceBus.Akka.Messages.Contract;
using ServiceBus.Akka.Messages.Contract.Events;

[ExcludeFromCodeCoverage]
public static class LoggingAdapterExtension
{
  /// <summary>
  /// Base form with only the shared fields. sender.Path.Name is the last segment of the sender's
  /// actor path.
  /// </summary>
  public static void ReceiveMessageInfo<T>(this ILoggingAdapter log, string receiver, MessageIdentifiable<T> msg, IActorRef sender) => log.Info("[{CorrelationId}] [{ReceiverName}] Received message {msgType} from actor {Name}", msg.CorrelationId, receiver, msg.GetType().Name, sender.Path.Name);

  /// <summary>
  /// Logs both outcome flags, so one line shows whether the mapped result succeeded.
  /// </summary>
  public static void ReceiveMessageInfo<T, TOk, TError>(this ILoggingAdapter log, string receiver, MappedEventResult<T, TOk, TError> msg, IActorRef sender) => log.Info("[{CorrelationId}] [{ReceiverName}] Received message {msgType} from actor {Name} > Ok: {IsOk} | Error: {IsError}", msg.CorrelationId, receiver, msg.GetType().Name, sender.Path.Name, msg.Outcome.IsOk, msg.Outcome.IsError);

  /// <summary>
  /// The status is logged by its Name rather than as the whole object.
  /// </summary>
  public static void ReceiveMessageInfo(this ILoggingAdapter log, string receiver, PackageInstallationStatusChanged msg, IActorRef sender) => log.Info("[{CorrelationId}] [{ReceiverName}] Received message {msgType} from actor {Name} > Installation CorrelationId: {InstallationCorrelationId} | Status: {Status}", msg.CorrelationId, receiver, msg.GetType().Name, sender.Path.Name, msg.InstallationCorrelationId, msg.Status.Name);

  public static void ReceiveMessageInfo(this ILoggingAdapter log, string receiver, SelreDorInstallCommand msg, IActorRef sender) => log.Info("[{CorrelationId}] [{ReceiverName}] Received message {msgType} from actor {Name} > Installation CorrelationId: {InstallationCorrelationId}  | MetadataURL: {MetadataURL}", msg.CorrelationId, receiver, msg.GetType().Name, sender.Path.Name, msg.InstallationCorrelationId, msg.MetadataURL);
}
