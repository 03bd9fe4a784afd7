/*
 * Routes requests that arrive over the cluster's distributed pub-sub to one worker actor per
 * requestor id, then publishes the workers' results back on topics. On start it subscribes to the
 * three request topics. Each request makes the factory create a worker by type name and forwards
 * the message to it. The matching result stops and removes that worker, then is published on a
 * topic named after the result type. _workers is the state shared by the start and finish
 * handlers.
 */
using Akka.Actor;
using Akka.Cluster.Tools.PublishSubscribe;
using Akka.Logger.Serilog;
using Ixdalin.Foundation;
using Ixdalin.Foundation.Akka.LogHandler;
using Ixdalin.Foundation.Collections.Generic;
using SuperDoctor.Akka.Messages.Commands;
using SuperDoctor.Akka.Messages.Events;
using SuperDoctor.Akka.Messages.Queries;
using SuperDoctor.Akka.Services.Contract;

namespace SuperDoctor.Akka.Actors;

public class ClusterSuperDoctorActor : ReceiveActor
{
    public const string Name = nameof(ClusterSuperDoctorActor);

    private readonly ILogging _log;
    private readonly IActorRef _mediator;
    private readonly ISuperDoctorActorFactory _actorFactory;
    /// <summary>
    /// Maps each requestor id to the worker now handling its request; an entry lives from
    /// StartWorker until the matching result reaches TerminateWorker.
    /// </summary>
    private IDictionary<Guid, IActorRef> _workers;
    /// <summary>
    /// Topic names are the request message type names, so a publisher must use nameof of these same
    /// types for its messages to reach this actor.
    /// </summary>
    private readonly IEnumerable<String> _topicsSubscribe = new List<string>()
    {
        nameof(MapLogMostRecentData),
        nameof(StateRequest),
        nameof(MapFullStatus)
    };

    public ClusterSuperDoctorActor(ISuperDoctorActorFactory actorFactory)
    {
        _actorFactory = actorFactory.ThrowIfNull(nameof(actorFactory));
        _log = new Logging(Name, Context.GetLogger<SerilogLoggingAdapter>());

        _mediator = DistributedPubSub.Get(Context.System).Mediator;
        _workers = new Dictionary<Guid, IActorRef>();
        Become(Ready);
    }

    public static Props CreateProps(ISuperDoctorActorFactory actorFactory)
    {
        return Props.Create<ClusterSuperDoctorActor>(actorFactory);
    }

    protected override void Unhandled(object message)
    {
        _log.Debug(message.GetType().Name, "Message Unhandle");
    }

    protected override void PreStart()
    {
        _log.Debug("Started.");
        _topicsSubscribe.ForEach(topic =>
            _mediator.Tell(new Subscribe(topic, Self)));
        base.PreStart();
    }

    protected override void PostStop()
    {
        _log.Debug("Stopped.");
        _topicsSubscribe.ForEach(topic =>
            _mediator.Tell(new Unsubscribe(topic, Self)));
        base.PostStop();
    }

    private void Ready()
    {
        Receive<MapLogMostRecentData>(msg =>
        {
            _log.Info(nameof(MapLogMostRecentData), $"Requestor: {msg.RequestorId}");
            // The map request and the two operator requests below differ only in which worker type
            // name the factory is asked for.
            StartWorker(msg.RequestorId, nameof(SuperDoctorMapActor), msg);
        });

        Receive<MappedLogMostRecentData>(msg =>
        {
            _log.Info(nameof(MappedLogMostRecentData), $"Requestor: {msg.RequestorId}");
            // A result for a requestor id with no entry leaves the map unchanged, but it is still
            // published.
            TerminateWorker(msg.RequestorId);
            _mediator.Tell(new Publish(nameof(MappedLogMostRecentData), msg));
        });

        Receive<StateRequest>(msg =>
        {
            _log.Info(nameof(StateRequest), $"Requestor: {msg.RequestorId}");
            StartWorker(msg.RequestorId, nameof(SuperDoctorOperatorActor), msg);
        });

        Receive<StateResponse>(msg =>
        {
            _log.Info(nameof(StateResponse), $"Requestor: {msg.RequestorId}");
            TerminateWorker(msg.RequestorId);
            _mediator.Tell(new Publish(nameof(StateResponse), msg));
        });

        Receive<MapFullStatus>(msg =>
        {
            _log.Info(nameof(MapFullStatus), $"Requestor: {msg.RequestorId}");
            StartWorker(msg.RequestorId, nameof(SuperDoctorOperatorActor), msg);
        });

        Receive<MappedFullStatus>(msg =>
        {
            _log.Info(nameof(MappedFullStatus), $"Requestor: {msg.RequestorId}");
            TerminateWorker(msg.RequestorId);
            _mediator.Tell(new Publish(nameof(MappedFullStatus), msg));
        });
    }

    private void StartWorker(Guid requestorId, string actorName, object msg)
    {
        // A second request whose requestor id already has a worker is dropped, not queued, until
        // that worker's result removes the entry.
        if (_workers.ContainsKey(requestorId))
        {
            return;
        }

        var actor = _actorFactory.CreateActor(actorName, Context);
        _workers.Add(requestorId, actor);
        // Told from inside this actor, so Self is the implicit sender and the worker's reply comes
        // back to the result handlers in Ready.
        actor.Tell(msg);
    }

    private void TerminateWorker(Guid requestorId)
    {
        if (_workers.TryGetValue(requestorId, out var actor))
        {
            Context.Stop(actor);
            _workers.Remove(requestorId);
        }
    }
}
