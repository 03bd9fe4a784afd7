/*
 * Bridges cluster pub-sub commands to the DIP system-detail and operation-mode services. On start
 * the actor subscribes itself to three command topics through the distributed pub-sub mediator,
 * and it unsubscribes on stop. A MapDIPSystemDetails command becomes an ask to the platform info
 * actor. The reply, or a wrapped failure, is piped back to this actor, matched to the original
 * requester through _askRequesterIds, and published as DIPSystemDetailsMapped. Operation-mode
 * commands call IOperationModeService directly and publish the result, and a restart publishes a
 * failure result for the message that caused it.
 */
using Akka.Actor;
using Akka.Cluster.Tools.PublishSubscribe;
using Akka.Logger.Serilog;
using Ixdalin.Foundation;
using Ixdalin.Foundation.Akka.Actors;
using Ixdalin.Foundation.Akka.LogHandler;
using Ixdalin.Foundation.Collections.Generic;
using Ixdalin.WindowsPlatform.Akka.Messages.Queries;
using DIP.Akka.DTO;
using DIP.Akka.Messages.Commands;
using DIP.Akka.Messages.Events;
using DIP.Akka.Messages.Queries;
using DIP.Akka.Services.Contract;
using Microsoft.Extensions.Options;
using System;
using System.Collections.Generic;

namespace DIP.Akka.Actors;

/// <summary>
/// The DIP actor
/// </summary>
public class DipActor : ReceiveActor
{
    /// <summary>
    /// The name
    /// </summary>
    public const string NAME = nameof(DipActor);
    private readonly ILogging _log;
    private readonly IActorRef _mediator;
    private readonly IDIPService _dipService;
    private readonly IOperationModeService _operationModeService;
    /// <summary>
    /// Set only by the four-argument constructor; otherwise it stays null until InfoPlatformActor
    /// is first read.
    /// </summary>
    private ICanTell? _infoPlatformActor;
    /// <summary>
    /// Resolves the platform info actor on first access and caches it, so an injected actor is
    /// never replaced.
    /// </summary>
    private ICanTell InfoPlatformActor => _infoPlatformActor ??= SystemActors.PlatformInfoActor(Context);
    private readonly TimeSpan _timeout;
    private readonly DIPOptions _options;
    /// <summary>
    /// Maps the RequesterId of each outstanding MapHardwareInfo ask to the RequestorId of the
    /// command that caused it. An entry is removed once its reply is published. As instance state,
    /// it is lost on restart.
    /// </summary>
    private readonly IDictionary<Guid, Guid> _askRequesterIds;
    /// <summary>
    /// The topics subscribe to
    /// </summary>
    private readonly IEnumerable<string> _topicsSubscribe = new List<string>
    {
        nameof(MapDIPSystemDetails),
        nameof(CollectDipOperationMode),
        nameof(PersistDipOperationMode)
    };

    /// <summary>
    /// Initializes a new instance of the <see cref="DipActor"/> class.
    /// </summary>
    /// <param name="options">The options.</param>
    /// <param name="dipService">The dip service.</param>
    /// <param name="operationModeService">The operation mode service</param>
    public DipActor(IOptions<DIPOptions> options, IDIPService dipService, IOperationModeService operationModeService)
    {
        _operationModeService = operationModeService.ThrowIfNull(nameof(operationModeService));
        _dipService = dipService.ThrowIfNull(nameof(dipService));
        _options = options.Value;
        _log = new Logging(NAME, Context.GetLogger<SerilogLoggingAdapter>());
        _mediator = DistributedPubSub.Get(Context.System).Mediator;
        // Upper bound for the hardware-info ask. When it expires, the ask fails and the failure
        // mapping turns it into an error reply.
        _timeout = TimeSpan.FromSeconds(10);
        _askRequesterIds = new Dictionary<Guid, Guid>();
        // Registers the Ready handlers; without this call no message type would be received.
        Become(Ready);
    }

    /// <summary>
    /// Lets callers supply the platform info actor instead of resolving it from the actor system.
    /// The chained constructor runs first.
    /// </summary>
    public DipActor(IOptions<DIPOptions> options, IDIPService dipService, ICanTell infoPlatformActor, IOperationModeService operationModeService)
        : this(options, dipService, operationModeService)
    {
        _infoPlatformActor = infoPlatformActor;
    }

    public static Props CreateProps(IOptions<DIPOptions> options, IDIPService dipService, IOperationModeService operationModeService)
    {
        return Props.Create<DipActor>(options, dipService, operationModeService);
    }

    public static Props CreateProps(IOptions<DIPOptions> options, IDIPService dipService, ICanTell infoPlatformActor, IOperationModeService operationModeService)
    {
        return Props.Create<DipActor>(options, dipService, infoPlatformActor, operationModeService);
    }

    /// <inheritdoc />
    protected override void Unhandled(object message)
    {
        // Only logs the type name at debug level and does not call the base. Unmatched messages,
        // including a MappedHardwareInfo whose Info matches neither predicate, go no further.
        _log.Debug(message.GetType().Name, "Message Unhandled");
    }

    protected override void PreStart()
    {
        _log.Debug("Started.");

        // Subscribing through the mediator lets commands published on these topics anywhere in the
        // cluster reach Self.
        _topicsSubscribe.ForEach(topic =>
        {
            _mediator.Tell(new Subscribe(topic, Self));
        });

        base.PreStart();
    }

    protected override void PostStop()
    {
        _log.Debug("Stopped.");

        _topicsSubscribe.ForEach(topic =>
        {
            _mediator.Tell(new Unsubscribe(topic, Self));
        });

        base.PostStop();
    }

    /// <summary>
    /// Runs on the failing instance before the restart. Publishing a failure result for the message
    /// being processed tells the requester that no normal answer will follow.
    /// </summary>
    protected override void PreRestart(Exception reason, object message)
    {
        switch (message)
        {
            case MapDIPSystemDetails cmd:
                DIPSystemDetailsMapped result = new(cmd.RequestorId, reason);
                _mediator.Tell(new Publish(nameof(DIPSystemDetailsMapped), result));
                break;
            // For a failed reply, the id is taken from the reply itself, not looked up in
            // _askRequesterIds.
            case MappedHardwareInfo cmd:
                DIPSystemDetailsMapped resultMappedHardwareInfo = new(cmd.RequesterId, reason);
                _mediator.Tell(new Publish(nameof(DIPSystemDetailsMapped), resultMappedHardwareInfo));
                break;
            case CollectDipOperationMode cmd:
                DipOperationModeCollected resultDipOperationModeCollected = new(cmd.RequesterId, reason);
                _mediator.Tell(new Publish(nameof(DipOperationModeCollected), resultDipOperationModeCollected));
                break;
            case PersistDipOperationMode cmd:
                DipOperationModePersisted resultDipOperationModePersisted = new(cmd.RequesterId, reason);
                _mediator.Tell(new Publish(nameof(DipOperationModePersisted), resultDipOperationModePersisted));
                break;
        }

        base.PreRestart(reason, message);
    }

    private void Ready()
    {
        Receive<MapDIPSystemDetails>(msg =>
        {
            _log.Info(nameof(MapDIPSystemDetails), $"RequesterID: {msg.RequestorId}");
            MapHardwareInfo request = new(msg.RequestorId);

            // The guard keeps a repeated id from throwing. The later ask still runs, but only the
            // first reply finds the entry and is published.
            if (!_askRequesterIds.ContainsKey(request.RequesterId)) _askRequesterIds.Add(request.RequesterId, msg.RequestorId);

            // success: null pipes the MappedHardwareInfo reply unchanged. A failure or timeout is
            // wrapped as an error reply with the same RequesterId, so it reaches the error handler
            // below.
            InfoPlatformActor.Ask<MappedHardwareInfo>(request, _timeout)
                .PipeTo(Self, Sender, success: null, failure: ex => new MappedHardwareInfo(request.RequesterId, ex));
        });

        // Handlers are tried in registration order using their predicates. Error replies forward
        // the error to the original requester.
        Receive<MappedHardwareInfo>(msg => msg.Info.IsError, msg =>
        {
            _log.Error(nameof(MappedHardwareInfo), $"RequesterID: {msg.RequesterId}");
            // A reply with no matching entry is dropped without publishing, such as a second reply
            // for an id already answered.
            if (_askRequesterIds.TryGetValue(msg.RequesterId, out Guid requestorId))
            {
                DIPSystemDetailsMapped result = new(requestorId, msg.Info.Error);
                _mediator.Tell(new Publish(nameof(DIPSystemDetailsMapped), result));
                _askRequesterIds.Remove(msg.RequesterId);
            }
        });

        Receive<MappedHardwareInfo>(msg => msg.Info.IsOk, msg =>
        {
            _log.Info(nameof(MappedHardwareInfo), $"RequesterID: {msg.RequesterId}");
            if (_askRequesterIds.TryGetValue(msg.RequesterId, out Guid requestorId))
            {
                _log.Debug($"Mapping File: {_options.SerialNumberMappingTableFile}");
                // Builds the details from the configured serial-number mapping table and the
                // returned hardware info.
                var dipSystemDetails = _dipService.CreateDIPSystemInformation(_options.SerialNumberMappingTableFile, msg.Info.Ok);
                DIPSystemDetailsMapped result = new(requestorId, dipSystemDetails);
                _mediator.Tell(new Publish(nameof(DIPSystemDetailsMapped), result));
                _askRequesterIds.Remove(msg.RequesterId);
            }
        });

        Receive<CollectDipOperationMode>(msg =>
        {
            _log.Info(nameof(CollectDipOperationMode), $"RequesterID: {msg.RequesterId}");
            // The call runs synchronously inside the handler, so a slow service delays every later
            // message to this actor.
            var operationMode = _operationModeService.GetOperationMode();
            _mediator.Tell(new Publish(nameof(DipOperationModeCollected), new DipOperationModeCollected(msg.RequesterId, operationMode)));
        });

        Receive<PersistDipOperationMode>(msg =>
        {
            _log.Info(nameof(PersistDipOperationMode), $"RequesterID: {msg.RequesterId}, OperationMode {msg.OperationMode}");
            // The persisted event echoes the requested mode rather than a value read back from the
            // service.
            _operationModeService.SetOperationMode(msg.OperationMode);
            _mediator.Tell(new Publish(nameof(DipOperationModePersisted), new DipOperationModePersisted(msg.RequesterId, msg.OperationMode)));
        });
    }
}
