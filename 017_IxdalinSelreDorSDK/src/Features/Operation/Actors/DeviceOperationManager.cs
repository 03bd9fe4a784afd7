/*
 * Handles reads and writes of a device's operation mode one at a time through a single Akka actor.
 * A MapDeviceOperationMode or PersistDeviceOperationMode received in Ready is published via the
 * peer-to-peer handler with this actor as the reply target. The actor then switches to Mapping or
 * Persisting until the matching reply or a receive timeout arrives. While one request is in
 * flight, the other kind is refused with a busy error, and BecomeReady resets the stored requester
 * and correlation id once the answer goes back. A crash while handling either command still
 * produces an error reply to its sender.
 */
using System;

using Akka.Actor;
using Akka.DependencyInjection;
using Akka.Event;
using Akka.Hosting;

using Ixdalin.SelreDor.SDK.Extensions;
using Ixdalin.SelreDor.SDK.Features.Operation.Messages.Commands;
using Ixdalin.SelreDor.SDK.Features.Operation.Messages.Events;
using Ixdalin.SelreDor.SDK.Services.Contract;

namespace Ixdalin.SelreDor.SDK.Features.Operation.Actors;

/// <summary>
/// Implements a manager for device operation mode-related actions.
/// </summary>
/// <remarks>
/// Actors responsible for managing device operation modes, handling both read (mapping) and write (persisting) operations.
/// </remarks>
public class DeviceOperationManager : ReceiveActor
{
    public const string Name = nameof(DeviceOperationManager);
    private readonly ILoggingAdapter _log;
    private readonly ISelreDorPeerToPeerHandler _selredorHandler;
    private Guid _operationId;
    private IActorRef _sender;

    public DeviceOperationManager(ISelreDorPeerToPeerHandler selredorHandler)
    {
        // Rejects a null handler at construction, before any request can reach PublishMessage.
        ArgumentNullException.ThrowIfNull(selredorHandler);
        _selredorHandler = selredorHandler;
        _log = Context.GetLogger();
        BecomeReady();
    }

    /// <summary>
    /// Create the actor properties for the given peer-to-peer handler.
    /// </summary>
    /// <returns>The actor properties</returns>
    public static Props CreateProps(ISelreDorPeerToPeerHandler selredorHandler)
    {
        return Props.Create<DeviceOperationManager>(selredorHandler);
    }

    /// <summary>
    /// Maps the failing command to its matching reply type, which carries the exception; other
    /// messages get no reply. The restarted instance begins in Ready.
    /// </summary>
    protected override void PreRestart(Exception cause, object message)
    {
        switch (message)
        {
            case MapDeviceOperationMode mapDeviceOperationMode:
                var mapped = new MappedDeviceOperationMode(mapDeviceOperationMode.CorrelationId, cause);
                Sender.Tell(mapped);
                break;
            case PersistDeviceOperationMode persistDeviceOperationMode:
                var persisted = new DeviceOperationModePersisted(persistDeviceOperationMode.CorrelationId, cause);
                Sender.Tell(persisted);
                break;
        }

        base.PreRestart(cause, message);
    }

    /// <summary>
    /// Example: a PersistDeviceOperationMode with id A stores its sender and A, enters Persisting
    /// and publishes. A MapDeviceOperationMode with id B then gets MappedDeviceOperationMode(B,
    /// busy error) until the reply for A, or the timeout, returns the actor to Ready.
    /// </summary>
    private void Ready()
    {
        Receive<MapDeviceOperationMode>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender, nameof(Ready));
            _sender = Sender;
            _operationId = msg.CorrelationId;
            Become(Mapping);
            _selredorHandler.PublishMessage(Context, msg, Self);
            // Akka sends ReceiveTimeout once no message arrives for this span, and any received
            // message, including a busy rejection, restarts the count.
            SetReceiveTimeout(msg.Timeout);
        });

        Receive<PersistDeviceOperationMode>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender, nameof(Ready),$"Timeout: {msg.Timeout} | OperationMode: {msg.OperationMode}");
            _sender = Sender;
            _operationId = msg.CorrelationId;
            Become(Persisting);
            _selredorHandler.PublishMessage(Context, msg, Self);
            SetReceiveTimeout(msg.Timeout);
        });
    }

    private void Mapping()
    {
        Receive<ReceiveTimeout>(_ =>
        {
            _log.ReceiveMessageInfo(Name, _, Sender, _operationId, nameof(Mapping));
            // The timeout error goes to the stored requester, because ReceiveTimeout does not come
            // from the caller.
            var mappedDeviceOperationMode = new MappedDeviceOperationMode(_operationId, new Exception("Operation Timeout Expired"));
            _sender.Tell(mappedDeviceOperationMode);
            BecomeReady();
        });

        Receive<MappedDeviceOperationMode>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);
            // A reply that belongs to an earlier request is dropped; the current request keeps waiting.
            if (msg.CorrelationId != _operationId)
            {
                return;
            }
            // Cleared before returning to Ready so an idle actor gets no stray timeout.
            SetReceiveTimeout(null);
            _sender.Tell(msg);
            BecomeReady();
        });

        // The busy reply goes to the current Sender, so the stored requester and the pending
        // mapping are left untouched.
        Receive<PersistDeviceOperationMode>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender, nameof(Mapping),$"Timeout: {msg.Timeout} | OperationMode: {msg.OperationMode}");
            var persisted = new DeviceOperationModePersisted(msg.CorrelationId, new Exception("Busy collection the current operation mode, try again later."));
            Sender.Tell(persisted);
        });
    }

    private void Persisting()
    {
        Receive<ReceiveTimeout>(_ =>
        {
            _log.ReceiveMessageInfo(Name, _, Sender, _operationId, nameof(Persisting));
            var mappedDeviceOperationMode = new DeviceOperationModePersisted(_operationId, new Exception("Operation Timeout Expired"));
            _sender.Tell(mappedDeviceOperationMode);
            BecomeReady();
        });

        Receive<DeviceOperationModePersisted>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);
            // A reply that belongs to an earlier request is dropped; the current request keeps waiting.
            if (msg.CorrelationId != _operationId)
            {
                return;
            }
            SetReceiveTimeout(null);
            _sender.Tell(msg);
            BecomeReady();
        });

        // Mirrors the busy rejection in Mapping; a repeated PersistDeviceOperationMode has no
        // handler here and goes unhandled.
        Receive<MapDeviceOperationMode>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender, nameof(Persisting));
            var mappedDeviceOperationMode = new MappedDeviceOperationMode(msg.CorrelationId, new Exception("Busy persisting the operation mode, try again later."));
            Sender.Tell(mappedDeviceOperationMode);
        });
    }

    /// <summary>
    /// Runs from the constructor and after every reply, so each request starts from Nobody and
    /// Guid.Empty.
    /// </summary>
    private void BecomeReady()
    {
        _sender = ActorRefs.Nobody;
        _operationId = default;
        Become(Ready);
    }
}
