/*
 * Coordinates installed-components queries that arrive over distributed pub-sub, keeping one
 * worker actor per requestor id. A CollectComponentsInstalled creates a worker through the
 * factory, records it in _workers and forwards the request to it. The worker's
 * MapComponentsInstalled reply is republished on the "MapComponentsInstalled" topic. The
 * MappedComponentsInstalled answer that comes back on a subscribed topic is routed to the worker
 * by requestor id. When the worker reports ComponentsInstalledCollected, the result is published
 * and the worker is stopped and removed, so the same requestor id can start a new query
 * afterwards.
 */
using Akka.Actor;
using Akka.Cluster.Tools.PublishSubscribe;
using Akka.Logger.Serilog;
using Ixdalin.Foundation;
using Ixdalin.Foundation.Collections.Generic;
using Ixdalin.Foundation.Akka.LogHandler;
using InstallationDomain.Akka.Messages.Queries;
using InstallationDomain.Akka.Services.Contract;

namespace InstallationDomain.Akka.Actors;
/// <summary>
/// Cluster Actor to get the components installed on the host
/// </summary>
public class ClusterComponentsInstalledActor : ReceiveActor
{
    public const string Name = "ClusterComponentsInstalledActor";
    private readonly ILogging _log;
    /// <summary>
    /// Topics this actor subscribes to on start and unsubscribes from on stop;
    /// MapComponentsInstalled and ComponentsInstalledCollected are only published here, not
    /// listened to.
    /// </summary>
    private readonly IEnumerable<string> _topicsSubscribe = new List<string>() {
        "CollectComponentsInstalled",
        "MappedComponentsInstalled"
    };
    private readonly IActorRef _mediator;
    private readonly IInstallationActorFactory _actorFactory;
    /// <summary>
    /// Active workers keyed by requestor id; an entry lives from the collect request until the
    /// collected result arrives, and at most one worker exists per id.
    /// </summary>
    private IDictionary<Guid, IActorRef> _workers;
    
    public ClusterComponentsInstalledActor(IInstallationActorFactory actorFactory)
    {
        _actorFactory = actorFactory.ThrowIfNull(nameof(actorFactory));
        _log = new Logging(Name, Context.GetLogger<SerilogLoggingAdapter>());
        _mediator = DistributedPubSub.Get(Context.System).Mediator;
        _workers = new Dictionary<Guid, IActorRef>();
        Become(Ready);
    }
    
    public static Props CreateProps(IInstallationActorFactory actorFactory)
    {
        return global::Akka.Actor.Props.Create<ClusterComponentsInstalledActor>(actorFactory);
    }

    protected override void Unhandled(object message)
    {
        _log.Debug(message.GetType().Name, "Message Unhandle");
    }
    protected override void PreStart()
    {
        _log.Debug("Started.");
        // Registers Self with the mediator for each topic, which is how collect and mapped
        // messages published elsewhere in the cluster reach this actor.
        _topicsSubscribe.ForEach(topic => _mediator.Tell(new Subscribe(topic, Self)));
        base.PreStart();
    }

    protected override void PostStop()
    {
        _log.Debug("Stopped.");
        _topicsSubscribe.ForEach(topic => _mediator.Tell(new Unsubscribe(topic, Self)));
        base.PostStop();
    }

    private void Ready()
    {
        // ReceiveActor tries handlers in registration order, so each predicate handler must stay
        // ahead of its catch-all counterpart; a second collect request for an id that already has
        // a worker is only logged and dropped.
        Receive<CollectComponentsInstalled>(
            msg => _workers.ContainsKey(msg.RequestorId),
            msg => {
                _log.Info(nameof(CollectComponentsInstalled), $"Already have a worker for this requestor {msg.RequestorId}");
            });
        Receive<CollectComponentsInstalled>(msg => {
            _log.Info(nameof(CollectComponentsInstalled), $"Requestor: {msg.RequestorId}");
            var worker = _actorFactory.CreateActor(ComponentsInstalledActor.Name, Context);
            _workers.Add(msg.RequestorId, worker);
            // Told from inside a handler, so this actor is the worker's sender and receives its
            // MapComponentsInstalled and ComponentsInstalledCollected replies.
            worker.Tell(msg);
        });
        Receive<MapComponentsInstalled>(msg => {
            _log.Info(nameof(MapComponentsInstalled), $"Requestor: {msg.RequestorId}");
            _mediator.Tell(new Publish("MapComponentsInstalled", msg));
        });
        // Mapped answers for unknown requestor ids, such as replies arriving after the worker was
        // removed, are logged and ignored.
        Receive<MappedComponentsInstalled>(
            msg => !_workers.ContainsKey(msg.RequestorId),
            msg => {
                _log.Info(nameof(MappedComponentsInstalled), $"Worker not found for this requestor {msg.RequestorId}.");
            });
        Receive<MappedComponentsInstalled>(msg => {
            _log.Info(nameof(MappedComponentsInstalled), $"Requestor: {msg.RequestorId}");
            _workers.TryGetValue(msg.RequestorId, out var worker);
            worker.Tell(msg);
        });
        Receive<ComponentsInstalledCollected>(
            msg => !_workers.ContainsKey(msg.RequestorId),
            msg => {
                _log.Info(nameof(ComponentsInstalledCollected), $"Worker not found for this requestor {msg.RequestorId}.");
            });
        Receive<ComponentsInstalledCollected>(msg => { 
            _log.Info(nameof(ComponentsInstalledCollected), $"Requestor: {msg.RequestorId}");
            // Publishes the result before stopping the worker; removing the entry afterwards frees
            // the id for a new collect request.
            _mediator.Tell(new Publish("ComponentsInstalledCollected", msg));
            _workers.TryGetValue(msg.RequestorId, out var worker);
            Context.Stop(worker);
            _workers.Remove(msg.RequestorId);
        });
    }
}
