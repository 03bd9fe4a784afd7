/*
 * Receives map commands for a single command or a sequence of commands through cluster distributed
 * pub-sub, turns them into component commands with the injected mapping service, and publishes the
 * result. The actor subscribes to its topic in PreStart and unsubscribes in PostStop. Each
 * published result keeps the incoming Id and CommandType, so consumers can match it to its
 * request.
 */
using Akka.Actor;
using Akka.Cluster.Tools.PublishSubscribe;
using Akka.Logger.Serilog;
using Ixdalin.Foundation;
using Ixdalin.Foundation.Akka.Commands;
using Ixdalin.Foundation.Akka.LogHandler;
using Ixdalin.Foundation.Collections.Generic;
using SharedDomain.Messages.Commands;
using SharedDomain.Messages.Events;
using SharedDomain.Services;
using System.Collections.Generic;
using System.Linq;

namespace Scoop.Akka.Actors;

public class ScoopMapActor : ReceiveActor
{
    public const string Name = nameof(ScoopMapActor);

    private readonly ILogging _log;
    private readonly IActorRef _mediator;
    private readonly ICommandProviderService _scoopMapService;
    /// <summary>
    /// nameof on a generic type drops the type arguments, so this topic is "MapCommand", and both
    /// the single and the sequence message shapes arrive on it.
    /// </summary>
    private readonly IEnumerable<string> topicsSubscribe = new List<string>
    {
        nameof(MapCommand<SelreDorCommand>)
    };

    public ScoopMapActor(ICommandProviderService scoopContextMap)
    {
        _scoopMapService = scoopContextMap.ThrowIfNull(nameof(scoopContextMap));
        _log = new Logging(Name, UntypedActor.Context.GetLogger<SerilogLoggingAdapter>());
        // This one mediator reference serves subscribe, unsubscribe and publish.
        _mediator = DistributedPubSub.Get(UntypedActor.Context.System).Mediator;
        Become(Ready);
    }

    public static Props CreateProps(ICommandProviderService scoopContextMap) => Props.Create<ScoopMapActor>(scoopContextMap);

    /// <summary>
    /// Base is not called, so unmatched messages are only logged at debug level.
    /// </summary>
    protected override void Unhandled(object message) => _log.Debug(message.GetType().Name, "Message Unhandle");

    protected override void PreStart()
    {
        _log.Debug("Started.");
        // Subscribing here, before any message is handled, sends topic traffic to this actor.
        topicsSubscribe.ForEach(topic => _mediator.Tell(new Subscribe(topic, Self)));
        base.PreStart();
    }

    protected override void PostStop()
    {
        _log.Debug("Stopped.");
        // Unsubscribing stops the mediator from routing to a stopped actor.
        topicsSubscribe.ForEach(topic => _mediator.Tell(new Unsubscribe(topic, Self)));
        base.PostStop();
    }

    private void Ready()
    {
        Receive<MapCommand<SelreDorCommand>>(msg =>
        {
            _log.Info(nameof(MapCommand<SelreDorCommand>), $"CommandType: {msg.CommandType}");
            HandleMapSysCommand(msg);
        });
        
        Receive<MapCommand<Sequence<SelreDorCommand>>>(msg =>
        {
            _log.Info(nameof(MapCommand<SelreDorCommand>), $"CommandType: {msg.CommandType}");
            HandleMapSequenceCommand(msg);
        });
    }

    private void HandleMapSequenceCommand(MapCommand<Sequence<SelreDorCommand>> msg)
    {
        // SelectMany flattens the result: two commands mapping to 2 and 3 component commands give
        // one sequence of 5, in order.
        var toExecute = new Sequence<ComponentCommand>(msg.Command.Messages.SelectMany(_scoopMapService.MapFromCommandSequence));
        // The topic name is "MappedCommand", because nameof drops the type argument.
        _mediator.Tell(new Publish(
            nameof(MappedCommand<SelreDorCommand>),
            new MappedCommand<Sequence<ComponentCommand>>(msg.Id, toExecute, msg.CommandType)));
    }

    private void HandleMapSysCommand(MapCommand<SelreDorCommand> msg)
    {
        var toExecute = new Sequence<ComponentCommand>(_scoopMapService.MapFromCommandSequence(msg.Command));
        _mediator.Tell(new Publish(
            nameof(MappedCommand<SelreDorCommand>),
            new MappedCommand<Sequence<ComponentCommand>>(msg.Id, toExecute, msg.CommandType)));
    }
}
