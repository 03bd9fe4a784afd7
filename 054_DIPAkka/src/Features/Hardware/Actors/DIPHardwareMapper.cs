/*
 * Actor that answers three pub-sub commands for hardware, drives and network interfaces by
 * querying the operating-system processor and publishing a success or error event on the matching
 * result topic, keyed by the request's correlation id. It subscribes to its command topics in
 * PreStart and drops them in PostStop. Hardware mapping needs both hardware and OS info before the
 * hardware service builds the details from the serial-number mapping file. If a handler throws and
 * the actor restarts, PreRestart publishes an error event for the failing command.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Akka.Actor;
using Akka.Cluster.Tools.PublishSubscribe;
using Akka.Event;
using Akka.Hosting;
using Akka.Util.Internal;
using DIP.Akka.Extensions;
using DIP.Akka.Features.Hardware.Messages.Commands;
using DIP.Akka.Features.Hardware.Messages.Events;
using DIP.Akka.Features.Hardware.Services.Contract;
using DIP.Akka.Services.Contract;
using Microsoft.Extensions.Options;

namespace DIP.Akka.Features.Hardware.Actors;

public class DIPHardwareMapper : ReceiveActor
{
    public const string Name = nameof(DIPHardwareMapper);

    private readonly ILoggingAdapter _log;

    private readonly IActorRef _mediator;

    private readonly IDIPHardwareService _dipService;

    private readonly IOperationSystemProcessor _operationSystemProcessor;

    private readonly DIPOptions _options;

    /// <summary>
    /// Command topics subscribed in PreStart and unsubscribed in PostStop; a new command handler
    /// also needs its topic here, or no message for it will arrive.
    /// </summary>
    private readonly string[] _topicsSubscribe =
    [
        MapDIPHardware.TOPIC,
        MapDIPHardwareDrives.TOPIC,
        MapDIPNetworkInterfaces.TOPIC
    ];

    public DIPHardwareMapper(IOptions<DIPOptions> options, IDIPHardwareService dipService,
        IOperationSystemProcessor operationSystemProcessor)
    {
        ArgumentNullException.ThrowIfNull(options.Value);
        ArgumentNullException.ThrowIfNull(dipService);
        ArgumentNullException.ThrowIfNull(operationSystemProcessor);
        _options = options.Value;
        _dipService = dipService;
        _operationSystemProcessor = operationSystemProcessor;

        _log = Context.GetLogger();
        // Results go through the cluster mediator rather than to Sender, so every subscriber of a
        // result topic sees each result and must match it by correlation id.
        _mediator = DistributedPubSub.Get(Context.System).Mediator;

        Receive<MapDIPHardware>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);

            // On failure the out Result carries the error, which is published as it is.
            if (!_operationSystemProcessor.TryGetHardwareInfo(msg.CorrelationId, out var hardwareInfo))
            {
                _log.Debug("TryGetHardwareInfo Error: {0}", hardwareInfo.Error);
                var mappedDIPHardware = new MappedDIPHardware(msg.CorrelationId, hardwareInfo.Error);
                _mediator.Tell(new Publish(MappedDIPHardware.TOPIC, mappedDIPHardware));
                return;
            }

            // This query gives no error detail, so a new exception is created for the published
            // event.
            if (!_operationSystemProcessor.TryGetOperationSystemInfo(msg.CorrelationId, out var osInfoDict))
            {
                var error = new Exception("Unable to obtain Operative System Information");
                _log.Debug("TryGetHardwareInfo Error: {0}", error);
                var mappedDIPHardware = new MappedDIPHardware(msg.CorrelationId, error);
                _mediator.Tell(new Publish(MappedDIPHardware.TOPIC, mappedDIPHardware));
                return;
            }

            _log.Debug("Mapping File: " + _options.SerialNumberMappingTableFile);

            // The boot timestamp comes from the first OS entry whose key is one of the processor's
            // Names.
            var dipHardwareDetails = _dipService.MapDIPHardwareDetails(_options.SerialNumberMappingTableFile,
                hardwareInfo.Ok,
                osInfoDict
                .FirstOrDefault(os => _operationSystemProcessor.Names.Contains(os.Key)).Value.LastBootUpTimeStamp);

            var mappedDIPHardware1 = new MappedDIPHardware(msg.CorrelationId, dipHardwareDetails);
            _mediator.Tell(new Publish(MappedDIPHardware.TOPIC, mappedDIPHardware1));
        });

        // The drives and network handlers follow one pattern: publish the Result's error, or its
        // list passed through AsReadOnly, on the result topic.
        Receive<MapDIPHardwareDrives>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);

            if (!_operationSystemProcessor.TryGetHardwareDrivesInfo(msg.CorrelationId, out var hardwareDrivesInfo))
            {
                var errorMappedDIPHardwareDrives = new MappedDIPHardwareDrives(msg.CorrelationId, hardwareDrivesInfo.Error);
                _mediator.Tell(new Publish(MappedDIPHardwareDrives.TOPIC, errorMappedDIPHardwareDrives));
                return;
            }

            var mappedDIPHardwareDrives = new MappedDIPHardwareDrives(msg.CorrelationId, hardwareDrivesInfo.Ok.AsReadOnly());
            _mediator.Tell(new Publish(MappedDIPHardwareDrives.TOPIC, mappedDIPHardwareDrives));
        });

        Receive<MapDIPNetworkInterfaces>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);

            if (!_operationSystemProcessor.TryGetNetworkInterfacesInfo(msg.CorrelationId, out var networkInterfacesInfo))
            {
                var errorMappedDIPNetworkInterfaces = new MappedDIPNetworkInterfaces(msg.CorrelationId, networkInterfacesInfo.Error);
                _mediator.Tell(new Publish(MappedDIPNetworkInterfaces.TOPIC, errorMappedDIPNetworkInterfaces));
                return;
            }

            var mappedDIPNetworkInterfaces = new MappedDIPNetworkInterfaces(msg.CorrelationId, networkInterfacesInfo.Ok.AsReadOnly());
            _mediator.Tell(new Publish(MappedDIPNetworkInterfaces.TOPIC, mappedDIPNetworkInterfaces));
        });
    }

    /// <summary>
    /// Props factory so Akka creates the actor with its injected options and services.
    /// </summary>
    public static Props CreateProps(IOptions<DIPOptions> options, IDIPHardwareService dipService,
        IOperationSystemProcessor operationSystemProcessor) =>
        Props.Create<DIPHardwareMapper>(options, dipService, operationSystemProcessor);

    /// <summary>
    /// Subscribe is a message to the mediator, so commands published before it registers this actor
    /// do not reach it.
    /// </summary>
    protected override void PreStart()
    {
        _topicsSubscribe
            .ForEach(topic => _mediator.Tell(new Subscribe(topic, Self)));

        base.PreStart();
    }

    protected override void PostStop()
    {
        _topicsSubscribe
            .ForEach(topic => _mediator.Tell(new Unsubscribe(topic, Self)));

        base.PostStop();
    }

    /// <summary>
    /// Runs on the failing instance when a handler throws; publishing an error event carrying the
    /// thrown exception gives the requester a reply, while message types not listed publish
    /// nothing.
    /// </summary>
    protected override void PreRestart(Exception reason, object message)
    {
        switch (message)
        {
            case MapDIPHardware msg:
                {
                    var mappedDIPHardware = new MappedDIPHardware(msg.CorrelationId, reason);
                    _mediator.Tell(new Publish(MappedDIPHardware.TOPIC, mappedDIPHardware));
                    break;
                }

            case MapDIPHardwareDrives msg:
                {
                    var mappedDIPHardwareDrives = new MappedDIPHardwareDrives(msg.CorrelationId, reason);
                    _mediator.Tell(new Publish(MappedDIPHardwareDrives.TOPIC, mappedDIPHardwareDrives));
                    break;
                }

            case MapDIPNetworkInterfaces msg:
                {
                    var mappedDIPNetworkInterfaces = new MappedDIPNetworkInterfaces(msg.CorrelationId, reason);
                    _mediator.Tell(new Publish(MappedDIPNetworkInterfaces.TOPIC, mappedDIPNetworkInterfaces));
                    break;
                }
        }

        // Akka's default PreRestart calls PostStop, which unsubscribes; the new instance
        // subscribes again when PreStart runs after the restart.
        base.PreRestart(reason, message);
    }
}
