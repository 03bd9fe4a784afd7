/*
 * Bridges the remote portal user-company flow over cluster distributed pub-sub and keeps each
 * request's correlation id. A MapRemotePortalUserCompanies request is republished as
 * CollectUserCompanies with the same data. The matching CollectedUserCompanies reply is
 * republished as MappedRemotePortalUserCompanies with its outcome. The actor listens on its two
 * inbound topics from PreStart until PostStop.
 */
using Akka.Actor;
using Akka.Cluster.Tools.PublishSubscribe;
using Akka.Event;
using Akka.Util.Internal;
using Ixdalin.RemotePortal.Akka.Extensions;
using Ixdalin.RemotePortal.Akka.Messages.Commands;
using Ixdalin.RemotePortal.Akka.Messages.Events;

namespace Ixdalin.RemotePortal.Akka.Actors;

public class RemotePortalMapper : ReceiveActor
{
    public const string Name = nameof(RemotePortalMapper);
    private readonly ILoggingAdapter _log = Context.GetLogger();
    private readonly IActorRef _mediator = DistributedPubSub.Get(Context.System).Mediator;

    /// <summary>
    /// Inbound topics only; the outgoing topics are published to but never subscribed.
    /// </summary>
    private readonly string[] _topicsSubscribe =
    [
        MapRemotePortalUserCompanies.TOPIC,
        CollectedUserCompanies.TOPIC
    ];

    public RemotePortalMapper()
    {
        Receive<MapRemotePortalUserCompanies>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);
            var roleValidator = new CollectUserCompanies(msg.CorrelationId, msg.Data);

            // Passing false publishes to every subscriber of the topic rather than one per group.
            _mediator.Tell(new Publish(CollectUserCompanies.TOPIC, roleValidator, false));
        });

        Receive<CollectedUserCompanies>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);
            var userDetails = new MappedRemotePortalUserCompanies(msg.CorrelationId, msg.Outcome);
            _mediator.Tell(new Publish(MappedRemotePortalUserCompanies.TOPIC, userDetails, false));
        });
    }

    public static Props CreateProps() => Props.Create<RemotePortalMapper>();

    protected override void PreStart()
    {
        _topicsSubscribe.ForEach(topic =>
        {
            _mediator.Tell(new Subscribe(topic, Self));
        });
        base.PreStart();
    }

    protected override void PostStop()
    {
        _topicsSubscribe.ForEach(topic =>
        {
            _mediator.Tell(new Unsubscribe(topic, Self));
        });
        base.PostStop();
    }
}
