/*
 * Overloads of ReceiveMessageInfo write one Info line per received actor message in a shared
 * layout: bracketed correlation id, receiver name, optional behavior, message type name and the
 * sender's actor name, then fields specific to the message type. C# picks the overload from the
 * argument's compile-time type. The braces are named template placeholders, filled by the
 * following arguments in order, so the argument order must match the template. sender.Path.Name is
 * the last path element, for example HardwareManager for an actor at /user/HardwareManager.
 */
using Akka.Actor;
using Akka.Event;
using Ixdalin.BelraRo.Akka.Features.Health.Messages.Events;
using Ixdalin.BelraRo.Akka.Features.Health.Messages.Events.Contract;
using Ixdalin.BelraRo.Akka.Features.Provisioning.Messages.Commands;
using Ixdalin.BelraRo.Akka.Features.Software.Messages.Events;
using Ixdalin.BelraRo.Akka.Messages.Contract;
using Ixdalin.BelraRo.Akka.Messages.Events.Contract;

namespace Ixdalin.BelraRo.Akka.Extensions;

public static class LoggingAdapterExtension
{
    /// <summary>
    /// Adds DeviceId and TenantId so a finished provisioning can be traced to its device and
    /// tenant.
    /// </summary>
    public static void ReceiveMessageInfo(this ILoggingAdapter log, string receiver, FinishProvision msg,
        IActorRef sender)
    {
        log.Info(
            "[{CorrelationId}] [{ReceiverName}] Received message {msgType} from actor {Name} > DeviceId: {DeviceId} | TenantId: {TenantId}",
            msg.CorrelationId,
            receiver,
            msg.GetType().Name,
            sender.Path.Name,
            msg.DeviceId,
            msg.TenantId
        );
    }

    /// <summary>
    /// Generic form with no extra fields; T only fixes the message type and is not written to the
    /// line.
    /// </summary>
    public static void ReceiveMessageInfo<T>(this ILoggingAdapter log, string receiver, MessageIdentifiable<T> msg,
        IActorRef sender)
    {
        log.Info("[{CorrelationId}] [{ReceiverName}] Received message {msgType} from actor {Name}",
            msg.CorrelationId,
            receiver,
            msg.GetType().Name,
            sender.Path.Name
        );
    }

    /// <summary>
    /// Same as the generic form, with the receiver's current behavior name placed right after the
    /// receiver.
    /// </summary>
    public static void ReceiveMessageInfo<T>(this ILoggingAdapter log, string receiver, MessageIdentifiable<T> msg,
        IActorRef sender, string behavior)
    {
        log.Info("[{CorrelationId}] [{ReceiverName}] [{Behavior}] Received message {msgType} from actor {Name}",
            msg.CorrelationId,
            receiver,
            behavior,
            msg.GetType().Name,
            sender.Path.Name
        );
    }

    /// <summary>
    /// Logs State.Name rather than the State object, so the line shows the state's name.
    /// </summary>
    public static void ReceiveMessageInfo(this ILoggingAdapter log, string receiver, MappedHealthProviderAvailable msg,
        IActorRef sender)
    {
        log.Info(
            "[{CorrelationId}] [{ReceiverName}] Received message {msgType} from actor {Name} > Provider: {Provider} | State: {State}",
            msg.CorrelationId,
            receiver,
            msg.GetType().Name,
            sender.Path.Name,
            msg.Provider,
            msg.State.Name
        );
    }

    /// <summary>
    /// Same layout and fields as the overload for MappedHealthProviderAvailable, keyed by provider
    /// and state name.
    /// </summary>
    public static void ReceiveMessageInfo(this ILoggingAdapter log, string receiver, MappedHealthProviderState msg,
        IActorRef sender)
    {
        log.Info(
            "[{CorrelationId}] [{ReceiverName}] Received message {msgType} from actor {Name} > Provider: {Provider} | State: {State}",
            msg.CorrelationId,
            receiver,
            msg.GetType().Name,
            sender.Path.Name,
            msg.Provider,
            msg.State.Name
        );
    }

    /// <summary>
    /// Only the provider is added; the event payload of type T is not written.
    /// </summary>
    public static void ReceiveMessageInfo<T>(this ILoggingAdapter log, string receiver, MappedHealthEvent<T> msg,
        IActorRef sender)
    {
        log.Info(
            "[{CorrelationId}] [{ReceiverName}] Received message {msgType} from actor {Name} > Provider: {Provider}",
            msg.CorrelationId,
            receiver,
            msg.GetType().Name,
            sender.Path.Name,
            msg.Provider
        );
    }

    /// <summary>
    /// Combines the behavior tag with the new status, logging Status.Name.
    /// </summary>
    public static void ReceiveMessageInfo(this ILoggingAdapter log, string receiver, OperationStatusChanged msg,
        IActorRef sender,
        string behavior)
    {
        log.Info(
            "[{CorrelationId}] [{ReceiverName}] [{Behavior}] Received message {msgType} from actor {Name} > Status: {Status}",
            msg.CorrelationId,
            receiver,
            behavior,
            msg.GetType().Name,
            sender.Path.Name,
            msg.Status.Name
        );
    }

    /// <summary>
    /// Writes the two flags IsOk and IsError, not the outcome values, so result contents never
    /// appear in the log.
    /// </summary>
    public static void ReceiveMessageInfo<T, TOk, TError>(this ILoggingAdapter log, string receiver,
        MappedEventResult<T, TOk, TError> msg, IActorRef sender)
    {
        log.Info(
            "[{CorrelationId}] [{ReceiverName}] Received message {msgType} from actor {Name} > Ok: {Ok} | Error: {Error}",
            msg.CorrelationId,
            receiver,
            msg.GetType().Name,
            sender.Path.Name,
            msg.Outcome.IsOk,
            msg.Outcome.IsError
        );
    }
}
