/*
 * Writes one Info log line when an actor receives a message. Each line starts with the bracketed
 * correlation id and receiver name, then the message's runtime type name and the sender's actor
 * path name. The overloads differ only in the extra fields they add for certain message types:
 * behavior name, command timeout, outcome flags, free text or heartbeat interval. ReceiveTimeout
 * carries no correlation id, so its two overloads take the id from the caller.
 */
using Akka.Actor;
using Akka.Event;
using Ixdalin.SelreDor.SDK.Features.Operation.Messages.Commands;
using Ixdalin.SelreDor.SDK.Features.Subscription.Messages.Events;
using Ixdalin.SelreDor.SDK.Messages.Contract;
using Ixdalin.SelreDor.SDK.Messages.Events.Contract;

namespace Ixdalin.SelreDor.SDK.Extensions
{
    public static class LoggingAdapterExtension
    {
        /// <summary>
        /// msg.GetType().Name logs the concrete runtime type, so one overload covers every
        /// MessageIdentifiable.
        /// </summary>
        public static void ReceiveMessageInfo<T>(this ILoggingAdapter log, string receiver, MessageIdentifiable<T> msg, IActorRef sender)
        {
            log.Info("[{CorrelationId}] [{ReceiverName}] Received message {msgType} from actor {Name}", 
                msg.CorrelationId, receiver, msg.GetType().Name, sender.Path.Name);
        }

        /// <summary>
        /// The behavior argument names the actor's current state and is logged in its own bracket
        /// after the receiver.
        /// </summary>
        public static void ReceiveMessageInfo<T>(this ILoggingAdapter log, string receiver, MessageIdentifiable<T> msg, IActorRef sender, string behavior)
        {
            log.Info("[{CorrelationId}] [{ReceiverName}] [{Behavior}] Received message {msgType} from actor {Name}",
                msg.CorrelationId, receiver, behavior, msg.GetType().Name, sender.Path.Name);
        }

        /// <summary>
        /// Adds the command's Timeout value after the closing "&gt;".
        /// </summary>
        public static void ReceiveMessageInfo<T>(this ILoggingAdapter log, string receiver, CommandWithTimeout<T> msg, IActorRef sender)
        {
            log.Info("[{CorrelationId}] [{ReceiverName}] Received message {msgType} from actor {Name} > Timeout: {Timeout}",
                msg.CorrelationId, receiver, msg.GetType().Name, sender.Path.Name, msg.Timeout);
        }

        /// <summary>
        /// The caller's free-text message is appended after "&gt;" along with the behavior name.
        /// </summary>
        public static void ReceiveMessageInfo(this ILoggingAdapter log, string receiver, PersistDeviceOperationMode msg, IActorRef sender, string behavior, string message)
        {
            log.Info("[{CorrelationId}] [{ReceiverName}] [{Behavior}] Received message {msgType} from actor {Name} > {message}",
                msg.CorrelationId, receiver, behavior, msg.GetType().Name, sender.Path.Name, message);
        }

        /// <summary>
        /// Logs only the IsOk and IsError flags of Outcome, not the result value or error itself.
        /// </summary>
        public static void ReceiveMessageInfo<T, TOk, TError>(this ILoggingAdapter log, string receiver, MappedEventResult<T, TOk, TError> msg, IActorRef sender)
        {
            log.Info("[{CorrelationId}] [{ReceiverName}] Received message {msgType} from actor {Name} > Ok: {IsOk} | Error: {IsError}",
                msg.CorrelationId, receiver, msg.GetType().Name, sender.Path.Name, msg.Outcome.IsOk, msg.Outcome.IsError);
        }

        /// <summary>
        /// The mappers pass their stored _operationId here, so a timeout line carries the id of the
        /// request that expired.
        /// </summary>
        public static void ReceiveMessageInfo(this ILoggingAdapter log, string receiver, ReceiveTimeout msg, IActorRef sender, Guid correlationId)
        { 
            log.Info("[{CorrelationId}] [{ReceiverName}] Received message {msgType} from actor {Name}",
                correlationId, receiver, msg.GetType().Name, sender.Path.Name);
        }

        public static void ReceiveMessageInfo(this ILoggingAdapter log, string receiver, ReceiveTimeout msg, IActorRef sender, Guid correlationId, string behavior)
        {
            log.Info("[{CorrelationId}] [{ReceiverName}] [{Behavior}] Received message {msgType} from actor {Name}",
                correlationId, receiver, behavior, msg.GetType().Name, sender.Path.Name);
        }

        /// <summary>
        /// Logs MaxIntervalHeartBeat under the HeartBeatInterval placeholder.
        /// </summary>
        public static void ReceiveMessageInfo(this ILoggingAdapter log, string receiver, SelreDorSubscribed msg, IActorRef sender)
        {
            log.Info("[{CorrelationId}] [{ReceiverName}] Received message {msgType} from actor {Name} >  HeartbeatInterval : {HeartBeatInterval}",
                msg.CorrelationId, receiver, msg.GetType().Name, sender.Path.Name, msg.MaxIntervalHeartBeat);
        }
    }
}
