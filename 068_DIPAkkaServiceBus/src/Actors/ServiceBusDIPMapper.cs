/*
 * Acts as a two-way translator on Akka's distributed publish-subscribe mediator. Requests
 * published on service-bus topics are re-published as the matching DIP requests. The DIP replies
 * are turned back into service-bus reply messages. The same CorrelationId is copied through every
 * hop, so the caller can pair replies with requests and the actor itself keeps no per-request
 * state. Each DIP reply type has two handlers, chosen by whether its Outcome is an error or ok.
 * Subscriptions to all ten topics are made in PreStart and withdrawn in PostStop.
 */
using Akka.Actor;
using Akka.Event;
using DIP.Akka.Extensions;
using DIP.Akka.Features.Hardware.Messages.Commands;
using DIP.Akka.Features.Operation.Messages.Commands;
using DIP.Akka.Features.Operation.Messages.Events;
using DIP.Akka.Features.Operation.DTO;
using DIP.Akka.Features.Hardware.Messages.Events;
using Akka.Cluster.Tools.PublishSubscribe;
using ServiceBus.Akka.Extensions;
using Ixdalin.Foundation;
using Akka.Util.Internal;
using ServiceBus.Akka.Features.PeerToPeer.Messages.Commands;
using ServiceBus.Akka.Features.PeerToPeer.Messages.Events;
using ServiceBus.Akka.Features.PeerToPeer.DTO;

namespace DIP.Akka.ServiceBus.Actors;

public class ServiceBusDIPMapper : ReceiveActor
{
    private readonly ILoggingAdapter _log = Context.GetLogger();

    public const string Name = "ServiceBusDIPMapper";

    private readonly IActorRef _mediator;

    /// <summary>
    /// Service-bus request topics; each has one Receive handler below that republishes it as a DIP
    /// request.
    /// </summary>
    private readonly string[] _topicsSubscribeServiceBus;
    /// <summary>
    /// DIP reply topics; each reply type is split into an error handler and an ok handler below.
    /// </summary>
    private readonly string[] _topicsSubscribeDIP;

    public ServiceBusDIPMapper()
    {
        _topicsSubscribeServiceBus = [
            MapSystemHardware.TOPIC,
            MapSystemOperationMode.TOPIC,
            PersistSystemOperationMode.TOPIC,
            MapSystemNetworkInterfaces.TOPIC,
            MapOperatingSystem.TOPIC
            ];
            
        _topicsSubscribeDIP = [
            MappedDIPHardware.TOPIC,
            MappedDIPOperationMode.TOPIC,
            DIPOperationModePersisted.TOPIC,
            MappedDIPNetworkInterfaces.TOPIC,
            MappedDIPOperationStatus.TOPIC,
            ];

        // The mediator must be resolved here in the constructor, because PreStart runs afterwards
        // and sends every Subscribe through it.
        _mediator = DistributedPubSub.Get(Context.System).Mediator;
        // An operating-system request is served by the DIP operation-status query, so the reply
        // comes back as MappedDIPOperationStatus, not as an operating-system type.
        Receive<MapOperatingSystem>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);
            MapDIPOperationStatus message = new(msg.CorrelationId);
            _mediator.Tell(new Publish(MapDIPOperationStatus.TOPIC, message));
        });
        // Akka tries predicate handlers in the order they were registered. If an Outcome reports
        // neither IsError nor IsOk, no handler matches and the message goes unhandled.
        Receive<MappedDIPOperationStatus>(msg => msg.Outcome.IsError, msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);
            MappedOperatingSystem message = new(msg.CorrelationId, Result.Error<OperatingSystemDetails>(msg.Outcome.Error));
            // This reply is published on the literal topic "MappedOperatingSystem", so subscribers
            // must use that exact string.
            _mediator.Tell(new Publish("MappedOperatingSystem", message));
        });
        Receive<MappedDIPOperationStatus>(msg => msg.Outcome.IsOk, msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);
            // Only the first enumerated operating system is mapped and any others are dropped.
            // Enumerable.First throws InvalidOperationException if OperationSystems is empty.
            DIPOperationSystemDetails operationSystem = msg.Outcome.Ok.OperationSystems.First().Value;
            OperatingSystemDetails os = new(operationSystem.Name, operationSystem.Version, operationSystem.BuildNumber, operationSystem.PatchLevel, operationSystem.InstallDate);
            MappedOperatingSystem message = new(msg.CorrelationId, Result.Ok(os));
            _mediator.Tell(new Publish("MappedOperatingSystem", message));
        });
        // Like the other request handlers, this carries only the CorrelationId forward; the DIP
        // side gathers the data itself.
        Receive<MapSystemHardware>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);
            MapDIPHardware message = new(msg.CorrelationId);
            _mediator.Tell(new Publish(MapDIPHardware.TOPIC, message));
        });
        Receive<MappedDIPHardware>(msg => msg.Outcome.IsError, msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);
            // The DIP error is passed through unchanged to the service-bus reply.
            MappedSystemHardware message = new(msg.CorrelationId, msg.Outcome.Error);
            _mediator.Tell(new Publish(MappedSystemHardware.TOPIC, message));
        });
        Receive<MappedDIPHardware>(msg => msg.Outcome.IsOk, msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);
            var dipDTO = msg.Outcome.Ok;
            // A field-by-field copy into the service-bus DTO. The arguments are positional, so
            // their order must match the SystemHardwareDetails constructor.
            var systemDTO = new SystemHardwareDetails(dipDTO.Manufacturer,
                                                      dipDTO.SerialNumber,
                                                      dipDTO.Model,
                                                      dipDTO.SystemSKU,
                                                      dipDTO.HostName,
                                                      dipDTO.Cpu,
                                                      dipDTO.Ram,
                                                      dipDTO.ChassisType,
                                                      dipDTO.FamilyName,
                                                      dipDTO.Ctn);
            MappedSystemHardware message = new(msg.CorrelationId, systemDTO);
            _mediator.Tell(new Publish(MappedSystemHardware.TOPIC, message));
        });
        Receive<MapSystemNetworkInterfaces>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);
            MapDIPNetworkInterfaces message = new(msg.CorrelationId);
            _mediator.Tell(new Publish(MapDIPNetworkInterfaces.TOPIC, message));
        });
        Receive<MappedDIPNetworkInterfaces>(msg => msg.Outcome.IsError, msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);
            MappedSystemNetworkInterfaces message = new(msg.CorrelationId, msg.Outcome.Error);
            _mediator.Tell(new Publish(MappedSystemNetworkInterfaces.TOPIC, message));
        });
        Receive<MappedDIPNetworkInterfaces>(msg => msg.Outcome.IsOk, msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);
            // Rebuilds the map under the same keys, converting each DIP interface into a
            // SystemNetworkInterfaceDetails. An empty DIP map yields an empty dictionary rather
            // than an error.
            Dictionary<string, SystemNetworkInterfaceDetails> networkInterfaces =
                msg.Outcome.Ok.ToDictionary(kvp => kvp.Key,
                                            kvp => new SystemNetworkInterfaceDetails(kvp.Value.Name,
                                                                                     kvp.Value.IPv6,
                                                                                     kvp.Value.IPv4,
                                                                                     kvp.Value.MAC,
                                                                                     kvp.Value.Description));
            // AsReadOnly wraps the new dictionary so receivers cannot change it through the reply.
            MappedSystemNetworkInterfaces message = new(msg.CorrelationId, networkInterfaces.AsReadOnly());
            _mediator.Tell(new Publish(MappedSystemNetworkInterfaces.TOPIC, message));
        });
        Receive<MapSystemOperationMode>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);
            MapDIPOperationMode message = new(msg.CorrelationId);
            _mediator.Tell(new Publish(MapDIPOperationMode.TOPIC, message));
        });
        Receive<MappedDIPOperationMode>(msg => msg.Outcome.IsError, msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);
            MappedSystemOperationMode message = new(msg.CorrelationId, msg.Outcome.Error);
            _mediator.Tell(new Publish(MappedSystemOperationMode.TOPIC, message));
        });
        Receive<MappedDIPOperationMode>(msg => msg.Outcome.IsOk, msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);
            // Only OperationMode is carried into the reply DTO.
            MappedSystemOperationMode message = new(msg.CorrelationId, new SystemOperationModeDetails(msg.Outcome.Ok.OperationMode));
            _mediator.Tell(new Publish(MappedSystemOperationMode.TOPIC, message));
        });
        Receive<PersistSystemOperationMode>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);
            // Unlike the other requests, a persist request carries a payload: the requested
            // OperationMode is forwarded with the CorrelationId.
            PersistDIPOperationMode message = new(msg.CorrelationId, msg.OperationMode);
            _mediator.Tell(new Publish(PersistDIPOperationMode.TOPIC, message));
        });
        Receive<DIPOperationModePersisted>(msg => msg.Outcome.IsError, msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);
            SystemOperationModePersisted message = new(msg.CorrelationId, msg.Outcome.Error);
            _mediator.Tell(new Publish(SystemOperationModePersisted.TOPIC, message));
        });
        Receive<DIPOperationModePersisted>(msg => msg.Outcome.IsOk, msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);
            // A successful persist is answered with the same SystemOperationModeDetails shape used
            // by the operation-mode query, filled from the mode the DIP side reports.
            SystemOperationModePersisted message = new(msg.CorrelationId, new SystemOperationModeDetails(msg.Outcome.Ok.OperationMode));
            _mediator.Tell(new Publish(SystemOperationModePersisted.TOPIC, message));
        });
    }

    /// <summary>
    /// Props.Create uses the parameterless constructor, so topics and handlers are fixed for every
    /// instance.
    /// </summary>
    public static Props CreateProps() => Props.Create<ServiceBusDIPMapper>();

    protected override void PreStart()
    {
        // Subscribing registers Self with the mediator for each topic. Until this runs, messages
        // published on those topics do not reach this actor.
        _topicsSubscribeServiceBus.ForEach(topic => _mediator.Tell(new Subscribe(topic, Self)));
        _topicsSubscribeDIP.ForEach(topic => _mediator.Tell(new Subscribe(topic, Self)));
        base.PreStart();
    }

    protected override void PostStop()
    {
        // Unsubscribing on stop removes this actor from every topic it joined in PreStart.
        _topicsSubscribeServiceBus.ForEach(topic => _mediator.Tell(new Unsubscribe(topic, Self)));
        _topicsSubscribeDIP.ForEach(topic => _mediator.Tell(new Unsubscribe(topic, Self)));
        base.PostStop();
    }
}
