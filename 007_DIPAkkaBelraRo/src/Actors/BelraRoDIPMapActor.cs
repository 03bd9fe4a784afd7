/*
 * Bridges device requests and DIP replies over the cluster's distributed pub-sub, with each topic
 * named after the message type it carries. A hardware-details request is republished as a DIP
 * system-details command, and a device-type request as an operation-mode collection command. The
 * DIP replies are turned into mapped events. Each request's requester id travels through the
 * command and its reply, so every published event can be matched to the original request.
 */
using Akka.Actor;
using Akka.Cluster.Tools.PublishSubscribe;
using Akka.Event;
using Akka.Logger.Serilog;
using Ixdalin.BelraRo.Akka;
using Ixdalin.BelraRo.Akka.DTO;
using Ixdalin.BelraRo.Akka.Messages.Commands;
using Ixdalin.BelraRo.Akka.Messages.Events;
using Ixdalin.Foundation.Akka.LogHandler;
using Logging = Ixdalin.Foundation.Akka.LogHandler.Logging;
using Ixdalin.Foundation.Collections.Generic;
using DIP.Akka.Messages.Commands;
using DIP.Akka.Messages.Events;
using DIP.Akka.Messages.Queries;

namespace DIP.Akka.BelraRo.Actors;

public class BelraRoDIPMapActor : ReceiveActor
{
    #region Constructors

    public BelraRoDIPMapActor()
    {
        _log = new Logging(NAME, Context.GetLogger<SerilogLoggingAdapter>());
        // The mediator is fetched here because PreStart and every handler use it to subscribe and
        // publish.
        _mediator = DistributedPubSub.Get(Context.System).Mediator;

        // Ready is the only behaviour, so every handler must be registered there.
        Become(Ready);
    }

    #endregion Constructors

    #region Create

    public static Props CreateProps() => Props.Create<BelraRoDIPMapActor>();

    #endregion Create

    #region Unhandle

    /// <summary>
    /// Base is not called, so unmatched messages are only logged at debug level rather than
    /// published as unhandled. This also covers the mediator's subscription acknowledgements.
    /// </summary>
    protected override void Unhandled(object message) => _log.Debug(message.GetType().Name, "Message Unhandle");

    #endregion Unhandle

    #region Prestart and Post Stop

    protected override void PreStart()
    {
        _log.Debug("Started.");
        // Each topic in _topicsSubscribe gets one Subscribe, so adding a handler needs a matching
        // topic entry.
        _topicsSubscribe.ForEach(topic => _mediator.Tell(new Subscribe(topic, Self)));
        base.PreStart();
    }

    protected override void PostStop()
    {
        _log.Debug("Stopped.");
        // Mirrors PreStart so the mediator stops routing to this actor once it stops.
        _topicsSubscribe.ForEach(topic => _mediator.Tell(new Unsubscribe(topic, Self)));
        base.PostStop();
    }

    #endregion Prestart and Post Stop

    #region States

    private void Ready()
    {
        #region Human Interface

        Receive<MapDeviceHardwareDetails>(msg =>
        {
            _log.Info(nameof(MapDeviceHardwareDetails), $"RequestorId: {msg.RequesterId}");

            // The requester id is copied into the command so the DIP reply can be tied back to
            // this request.
            var mapDIPSystemDetailsCmd = new MapDIPSystemDetails(msg.RequesterId);
            _mediator.Tell(new Publish(nameof(MapDIPSystemDetails), mapDIPSystemDetailsCmd));
        });

        // Two predicated handlers split one message type. Akka tries them in registration order,
        // and a result that is neither error nor ok falls through to Unhandled.
        Receive<DIPSystemDetailsMapped>(msg => msg.Info.IsError, msg =>
         {
             _log.Info(nameof(DIPSystemDetailsMapped), $"RequesterId: {msg.RequestorId} - Error: {msg.Info.Error.Message}");

             var evnt = new MappedDeviceHardwareDetails(msg.RequestorId, msg.Info.Error);
             _mediator.Tell(new Publish(nameof(MappedDeviceHardwareDetails), evnt));
         });

        Receive<DIPSystemDetailsMapped>(msg => msg.Info.IsOk, msg=> 
        {
            _log.Info(nameof(DIPSystemDetailsMapped), $"RequesterId: {msg.RequestorId} - OK");

            var deviceDetails = msg.Info.Ok;
            // Builds the public DTO by copying each field of the DIP system details.
            var hardwareDetails = new DeviceHardwareDetails(deviceDetails.Manufacturer, deviceDetails.SerialNumber,
                deviceDetails.Model, deviceDetails.SystemSKU, deviceDetails.HostName, deviceDetails.Cpu, deviceDetails.Ram,
                deviceDetails.ChassisType, deviceDetails.FamilyName, deviceDetails.Ctn);

            var evnt = new MappedDeviceHardwareDetails(msg.RequestorId, hardwareDetails);
            _mediator.Tell(new Publish(nameof(MappedDeviceHardwareDetails), evnt));
        });
        #endregion Human Interface

        #region Device Type

        Receive<MapDeviceTypeDetails>(msg =>
        {
            _log.Info(nameof(MapDeviceTypeDetails), $"RequesterId: {msg.RequesterId}");

            // A device-type request is answered by asking DIP for its operation mode.
            var mapDipOperationModeCmd = new CollectDipOperationMode(msg.RequesterId);
            _mediator.Tell(new Publish(nameof(CollectDipOperationMode), mapDipOperationModeCmd));
        });

        Receive<DipOperationModeCollected>(
            msg => msg.Info.IsError,
            msg =>
            {
                _log.Info(nameof(DipOperationModeCollected), $"RequesterId: {msg.RequesterId} - IsOk: {msg.Info.IsOk} - IsError: {msg.Info.IsError}");
                var evnt = new MappedDeviceTypeDetails(msg.RequesterId, msg.Info.Error);
                _mediator.Tell(new Publish(nameof(MappedDeviceTypeDetails), evnt));
            });

        Receive<DipOperationModeCollected>(msg => msg.Info.IsOk, msg =>
        {
            _log.Info(nameof(DipOperationModeCollected), $"RequesterId: {msg.RequesterId} - IsOk: {msg.Info.IsOk} - IsError: {msg.Info.IsError}");

            // The device type is always DIP here; only the collected operation mode varies.
            var deviceType = new DeviceType(BelraRoDeviceTypes.DIP, msg.Info.Ok);
            var evnt = new MappedDeviceTypeDetails(msg.RequesterId, deviceType);
            _mediator.Tell(new Publish(nameof(MappedDeviceTypeDetails), evnt));
        });

        #endregion Device Type
    }

    #endregion States

    #region Attributes

    public const string NAME = "BelraRoDIPMapActor";
    private readonly ILogging _log;
    private readonly IActorRef _mediator;
    /// <summary>
    /// Topic names equal the message class names, so publishers must use the same nameof
    /// convention.
    /// </summary>
    private readonly IEnumerable<string> _topicsSubscribe = new List<string>
    {
        nameof(MapDeviceHardwareDetails),
        nameof(DIPSystemDetailsMapped),

        nameof(MapDeviceTypeDetails),
        nameof(DipOperationModeCollected),
    };

    #endregion Attributes
}
