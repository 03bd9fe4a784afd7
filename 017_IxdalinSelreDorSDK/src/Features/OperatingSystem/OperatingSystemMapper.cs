/*
 * Runs one operating-system lookup at a time as an Akka actor. A MapDeviceOperatingSystem request
 * is published through the peer-to-peer handler with this actor as the reply target, and the later
 * DeviceOperatingSystemMapped reply, or a timeout error, goes back to whoever asked. Both
 * behaviours share the stored requester and correlation id, and BecomeReady clears them before the
 * next request. If processing throws, the waiting caller still gets an error result before the
 * restart.
 */
using System;

using Ixdalin.Foundation;
using Ixdalin.SelreDor.SDK.Extensions;
using Ixdalin.SelreDor.SDK.Messages.Contract;
using Ixdalin.SelreDor.SDK.Messages.Events.Contract;
using Ixdalin.SelreDor.SDK.Services.Contract;

using Akka.Actor;
using Akka.DependencyInjection;
using Akka.Event;

namespace Ixdalin.SelreDor.SDK.Features.OperatingSystem;

public sealed class OperatingSystemMapper : ReceiveActor
{
    public const string Name = nameof(OperatingSystemMapper);

    private readonly ILoggingAdapter _logger = Context.GetLogger();
    private readonly ISelreDorPeerToPeerHandler _selreDorHandler;
    /// <summary>
    /// Requester of the in-flight request. It is set to Nobody while idle, so it points at a real
    /// caller only during Mapping.
    /// </summary>
    private IActorRef? _sender;
    /// <summary>
    /// Correlation id of the in-flight request, Guid.Empty while idle; it labels the timeout error
    /// sent back to the requester.
    /// </summary>
    private Guid _operationId;

    public OperatingSystemMapper(ISelreDorPeerToPeerHandler selreDorHandler)
    {
        _selreDorHandler = selreDorHandler;
        BecomeReady();
    }

    public static Props CreateProps(ISelreDorPeerToPeerHandler selreDorHandler)
    {
        return Props.Create<OperatingSystemMapper>(selreDorHandler);
    }

    /// <summary>
    /// Sends a failed result to the sender of a MapDeviceOperatingSystem that caused the crash. The
    /// fresh instance built on restart starts in Ready through the constructor.
    /// </summary>
    protected override void PreRestart(Exception cause, object message)
    {
        if (message is MapDeviceOperatingSystem mapDeviceOperatingSystem)
        {
            var mapped = new DeviceOperatingSystemMapped(mapDeviceOperatingSystem.CorrelationId, Result.Error<OperationSystemDetails>(cause));
            Sender.Tell(mapped);
        }

        base.PreRestart(cause, message);
    }

    private void Ready()
    {
        Receive<MapDeviceOperatingSystem>(msg =>
        {
            _logger.ReceiveMessageInfo(Name, msg, Sender);
            _sender = Sender;
            _operationId = msg.CorrelationId;
            Become(Mapping);
            _selreDorHandler.PublishMessage(Context, msg, Self);
            // Akka sends ReceiveTimeout once no message arrives for this span, so the lookup fails
            // if no reply comes back in time.
            SetReceiveTimeout(msg.Timeout);
        });
    }

    private void Mapping()
    {
        // Only this handler and the reply handler exist here, so a further
        // MapDeviceOperatingSystem arriving during a lookup goes unhandled.
        Receive<ReceiveTimeout>(msg =>
        {
            _logger.ReceiveMessageInfo(Name, msg, Sender, _operationId);
            var error = Result.Error<OperationSystemDetails>(new Exception("Operation Timeout Expired"));
            var mapped = new DeviceOperatingSystemMapped(_operationId, error);
            _sender!.Tell(mapped);
            BecomeReady();
        });

        Receive<DeviceOperatingSystemMapped>(msg =>
        {
            _logger.ReceiveMessageInfo(Name, msg, Sender);
            SetReceiveTimeout(null);
            _sender!.Tell(msg);
            BecomeReady();
        });
    }

    private void BecomeReady()
    {
        _sender = ActorRefs.Nobody;
        _operationId = default;
        Become(Ready);
    }
}

public sealed record MapDeviceOperatingSystem(Guid CorrelationId, TimeSpan Timeout) : CommandWithTimeout<Guid>(CorrelationId, Timeout);

public sealed record DeviceOperatingSystemMapped(Guid CorrelationId, Result<OperationSystemDetails, Exception> Outcome)
    : MappedEventResult<Guid, OperationSystemDetails, Exception>(CorrelationId, Outcome);

public sealed record OperationSystemDetails(string Name, string Version, string BuildNumber, string PatchLevel, DateTime InstallDate);
