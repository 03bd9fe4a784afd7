/*
 * Routes user-company collection requests to short-lived worker actors and relays their HTTP
 * traffic. A CollectUserCompanies from the mediator topic starts one worker through the factory,
 * stored under the message's CorrelationId. HttpRequest messages the mapper receives are
 * republished on the system event stream. HttpRequestExecuted events from that stream are passed
 * to the worker with the matching CorrelationId. When a CollectedUserCompanies arrives for that
 * id, the worker is stopped and removed, and the result is published on the CollectedUserCompanies
 * topic.
 */
using Akka.Actor;
using Akka.Cluster.Tools.PublishSubscribe;
using Akka.Util.Internal;
using Ixdalin.RemotePortal.Akka.Http.Services.Contract;
using Ixdalin.RemotePortal.Akka.Messages.Commands;
using Ixdalin.RemotePortal.Akka.Messages.Events;

namespace Ixdalin.RemotePortal.Akka.Http.Actors;

public class RemotePortalHTTPMapper : ReceiveActor
{
    /// <summary>
    /// The factory is passed as the constructor argument, so Props.Create needs it at creation
    /// time.
    /// </summary>
    public static Props CreateProps(IRemotePortalActorHttpFactory actorFactory)
        => Props.Create<RemotePortalHTTPMapper>(actorFactory);

    public const string Name = nameof(RemotePortalHTTPMapper);

    private readonly global::Akka.Event.ILoggingAdapter _log;
    private readonly IActorRef _mediator;

    private readonly IRemotePortalActorHttpFactory _actorFactory;
    /// <summary>
    /// Maps each CorrelationId to its single worker; an entry lives from the first command until
    /// its result is published.
    /// </summary>
    private readonly IDictionary<Guid, IActorRef> _workers;

    // ReSharper disable once CollectionNeverQueried.Local
    private readonly Type[] _eventStreamTopics =
    {
        Ixdalin.Http.Akka.Messages.Events.HttpRequestExecuted.TOPIC
    };

    /// <summary>
    /// The mapper takes the collect commands; the collected results it publishes go to the other
    /// topic.
    /// </summary>
    private readonly string[] _topicsSubscribe =
    {
        CollectUserCompanies.TOPIC
    };

    public RemotePortalHTTPMapper(IRemotePortalActorHttpFactory actorFactory)
    {
        ArgumentNullException.ThrowIfNull(actorFactory, nameof(actorFactory));

        _actorFactory = actorFactory;
        _log = global::Akka.Event.Logging.GetLogger(Context);
        _mediator = DistributedPubSub.Get(Context.System).Mediator;
        _workers = new Dictionary<Guid, IActorRef>();

        Receive<CollectUserCompanies>(OnCollectUserCompanies);
        Receive<CollectedUserCompanies>(OnCollectedUserCompanies);
        // Workers hand their HTTP requests here; the event-stream HTTP actor runs them.
        Receive<Ixdalin.Http.Akka.Messages.Commands.HttpRequest>(msg => Context.System.EventStream.Publish(msg));
        // These events arrive through the event-stream subscription made in PreStart, not through
        // the mediator.
        Receive<Ixdalin.Http.Akka.Messages.Events.HttpRequestExecuted>(OnHttpRequestExecuted);
    }

    // APPLICATION

    #region Akka

    protected override void PreStart()
    {
        _topicsSubscribe.ForEach(topic => _mediator.Tell(new Subscribe(topic, Self)));
        // Event-stream subscription is by message type, so every HttpRequestExecuted in the system
        // reaches this actor; OnHttpRequestExecuted filters them by CorrelationId.
        _eventStreamTopics.ForEach(topic => Context.System.EventStream.Subscribe(Self, topic));

        base.PreStart();
    }

    protected override void PostStop()
    {
        _topicsSubscribe.ForEach(topic => _mediator.Tell(new Unsubscribe(topic, Self)));
        base.PostStop();
    }

    #endregion

    #region Methods

    private void CreateWorker<T>(T msg, Guid requesterId, string msgType)
    {
        // A repeated command for an id that already has a worker is ignored, so no second worker
        // is started for the same request.
        if (_workers.ContainsKey(requesterId))
            return;

        var actorName = GetProperActorName(msgType);

        // For a message type with no mapping the name is empty, and RemotePortalActorHttpFactory
        // then returns Nobody, which is still stored and sent the message.
        var actorRef = _actorFactory.CreateActor(actorName, Context);

        _workers.Add(requesterId, actorRef);
        actorRef.Tell(msg);
    }

    private void PublicEvent<T>(T msg, Guid requesterId, string msgType)
    {
        // Results for ids with no stored worker are dropped without publishing.
        if (!_workers.TryGetValue(requesterId, out var worker))
            return;

        // The entry is removed before publishing, so a later command reusing the id starts a fresh
        // worker.
        Context.Stop(worker);
        _workers.Remove(requesterId);

        var topic = GetTopicActorName(msgType);

        _mediator.Tell(new Publish(topic, msg));
    }

    private string GetProperActorName(string msgType)
        => msgType switch
        {
            nameof(CollectUserCompanies) => nameof(UserCompaniesMapper),

            _ => string.Empty
        };

    private string GetTopicActorName(string msgType)
        => msgType switch
        {
            nameof(CollectedUserCompanies) => CollectedUserCompanies.TOPIC,

            _ => string.Empty
        };

    #endregion

    // HANDLERS

    #region APPLICATION

    private void                             OnCollectUserCompanies( CollectUserCompanies      msg ) => CreateWorker( msg , msg.CorrelationId , nameof( CollectUserCompanies ) );
    private void                             OnCollectedUserCompanies( CollectedUserCompanies    msg ) => PublicEvent(  msg , msg.CorrelationId , nameof( CollectedUserCompanies ) );

    #endregion

    #region HTTP
    /// <summary>
    /// Events whose CorrelationId matches no stored worker are silently dropped.
    /// </summary>
    private void                             OnHttpRequestExecuted( Ixdalin.Http.Akka.Messages.Events.HttpRequestExecuted msg ) { if ( _workers.TryGetValue(                            msg.CorrelationId , out var worker ) ) worker.Tell( msg ); }
    #endregion

}
