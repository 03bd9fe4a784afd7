using System.Diagnostics.CodeAnalysis;
using Akka.Actor;
using Akka.Event;
using Ixdalin.RemotePortal.Akka.Messages.Contract;

namespace Ixdalin.RemotePortal.Akka.Extensions;

[ExcludeFromCodeCoverage]
public static class LoggingAdapterExtension
{
    /// <summary>
    /// This extension method is used to log the information about the message received by the actor.
    /// </summary>
    /// <param name="log">ILoggingAdapter value object</param>
    /// <param name="msg">MessageIdentifiable value object</param>
    /// <param name="sender">IActorRef value object</param>
    /// <typeparam name="T"></typeparam>
    public static void ReceiveMessageInfo<T>(this ILoggingAdapter log, string receiver, MessageIdentifiable<T> msg, IActorRef sender)
    {
        // Without a sender, Akka's Sender is the dead-letters ref, so its path name gets logged.
        log.Info("[{CorrelationId}] [{ReceiverName}] Received message {msgType} from actor {Name}", msg.CorrelationId, receiver, msg.GetType().Name, sender.Path.Name);
    }

    /// <summary>
    /// This extension method is used to log the information about the message received by the actor.
    /// </summary>
    /// <param name="log">ILoggingAdapter value object</param>
    /// <param name="msg">MessageIdentifiable value object</param>
    /// <param name="sender">IActorRef value object</param>
    /// <param name="behavior">Actor behavior</param>
    /// <typeparam name="T"></typeparam>
    public static void ReceiveMessageInfo<T>(this ILoggingAdapter log, string receiver, MessageIdentifiable<T> msg, IActorRef sender, string behavior)
    {
        // Same as the overload above, with the current behavior name, for actors that switch
        // behaviors.
        log.Info("[{CorrelationId}] [{ReceiverName}] [{Behavior}] Received message {msgType} from actor {Name}", msg.CorrelationId, receiver, behavior, msg.GetType().Name, sender.Path.Name);
    }
}
