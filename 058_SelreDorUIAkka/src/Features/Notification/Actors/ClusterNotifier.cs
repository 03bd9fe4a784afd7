/*
 * Routes change events to notify actors. On start it subscribes itself to the listed topics on the
 * cluster-wide distributed pub-sub mediator, and to the listed event types on this node's event
 * stream. On stop it removes the same subscriptions in the same way. Every message it receives,
 * whatever its type, goes through one handler. That handler maps the simple name of the message
 * type to a notify actor name, gets that actor from the factory and tells it the message.
 */
namespace SelreDor.UI.Akka.Features.Notification.Actors;

using System;

using Ixdalin.CloudConnector.Akka.Messages.Events;
using Ixdalin.Foundation;
using Ixdalin.Foundation.Collections.Generic;

using global::Akka.Actor;
using global::Akka.Cluster.Tools.PublishSubscribe;
using global::Akka.Event;

using SelreDor.UI.Akka.Features.CloudProvider.Messages.Events;
using SelreDor.UI.Akka.Features.Notification.Services.Contract;

// ClusterNotifier subscribes to change events in our domain and
// forwards them to the matching notify actors.
// See: https://github.com/akkadotnet/AkDotNetDemos/blob/master/ClusterDistributedPubSubDemo/ClusterNotifier.cs
internal sealed class ClusterNotifier : ReceiveActor
{
    public const string NAME = nameof(ClusterNotifier);

    private readonly ILoggingAdapter _log;
    private readonly IActorRef _mediator;
    private readonly EventStream _eventStream;
    private readonly INotificationActorFactory _actorFactory;

    /// <summary>
    /// Topic names subscribed through the cluster mediator, so messages published to them from any
    /// node reach this actor.
    /// </summary>
    private readonly string[] _topicsSubscribe =
    {
        CloudConnectorNotification.TOPIC
    };

    /// <summary>
    /// Types subscribed on this node's event stream, which delivers published events of these types
    /// and of their subtypes.
    /// </summary>
    private readonly Type[] _topicsSubscribeType =
    {
        MappedUserCompanies.TOPIC
    };

    public ClusterNotifier(INotificationActorFactory actorFactory)
    {
        _actorFactory = actorFactory.ThrowIfNull(nameof(actorFactory));
        _log = Context.GetLogger();
        _mediator = DistributedPubSub.Get(Context.System).Mediator;
        _eventStream = Context.System.EventStream;

        // Receive<object> matches any message type, so each message that reaches this actor takes
        // this one path.
        Receive<object>(msg =>
        {
            // Only the type's simple name is matched, not its namespace. For example, a
            // CloudConnectorNotification yields "CloudConnectorNotifyActor", and a type not listed
            // in the switch yields an empty name.
            string actorName = GetProperActorName(msg.GetType().Name);
            IActorRef notifyActor = _actorFactory.CreateActor(actorName, Context);
            _log.Debug("Sending message " + msg.GetType().Name + " to " + actorName);
            notifyActor.Tell(msg);
        });
    }

    public static Props CreateProps(INotificationActorFactory actorFactory)
    {
        return Props.Create<ClusterNotifier>(actorFactory);
    }

    protected override void PreStart()
    {       
        _topicsSubscribe.ForEach(topic =>
        {
            _mediator.Tell(new Subscribe(topic, Self));
        });

        _topicsSubscribeType.ForEach(topic =>
        {
            _eventStream.Subscribe(Self, topic);
        });

        base.PreStart();
    }

    protected override void PostStop()
    {
        _topicsSubscribe.ForEach(topic =>
        {
            _mediator.Tell(new Unsubscribe(topic, Self));
        });

        _topicsSubscribeType.ForEach(topic =>
        {
            _eventStream.Unsubscribe(Self, topic);
        });

        base.PostStop();
    }

    /// <summary>
    /// The cases use nameof, so renaming either event type keeps the match in step with the type
    /// name.
    /// </summary>
    private string GetProperActorName(string msgType)
    {
        switch(msgType)
        {
            case nameof(CloudConnectorNotification):
                return "CloudConnectorNotifyActor";
            case nameof(MappedUserCompanies):
                return "RemotePortalNotifyActor";
            default:
                return string.Empty;
        }
    }
}
