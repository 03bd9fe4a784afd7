/*
 * Writes an info-level entry for a received correlated message, naming the receiving actor, the
 * message type and the sender's path name.
 */
using Akka.Actor;
using Akka.Event;
using SelreDor.Security.Akka.Messages.Contracts;

namespace SelreDor.Security.Akka.Extensions
{
    internal static class LoggingAdapterExtension
    {
        /// <summary>
        /// Doubled braces in the interpolated strings leave literal named placeholders, which Akka
        /// fills in order from the trailing arguments.
        /// </summary>
        internal static void ReceiveMessageInfo<T>(
            this ILoggingAdapter log, string receiver, MessageIdentifiable<T> msg, IActorRef sender) =>
            log.Info($"[{{CorrelationId}}] [{{ReceiverName}}] Received message {{msgType}} from actor {{Name}}",
                                            msg.CorrelationId, receiver, msg.GetType().Name, sender.Path.Name);

        /// <summary>
        /// Same as above, with free text appended after the arrow.
        /// </summary>
        internal static void ReceiveMessageInfo<T>(
            this ILoggingAdapter log, string receiver, MessageIdentifiable<T> msg, IActorRef sender, string message) =>
            log.Info($"[{{CorrelationId}}] [{{ReceiverName}}] Received message {{msgType}} from actor {{Name}} > {{message}}",
                                            msg.CorrelationId, receiver, msg.GetType().Name, sender.Path.Name, message);
    }
}
