/*
 * Relays Windows service state changes for the cloud connector to the cluster's distributed
 * pub-sub mediator. The constructor starts a ServiceControllerWatcher, publishes a
 * registration-status fetch request when the service starts, and publishes a cloud-connector-down
 * status update when it stops.
 */
using Akka.Actor;
using Akka.Cluster.Tools.PublishSubscribe;
using Akka.Event;
using Ixdalin.CloudConnector.Akka.Features.Register.Messages.Commands;
using Ixdalin.CloudConnector.Akka.Features.Register.Messages.Events;
using Ixdalin.CloudConnector.Akka.WindowsPlatform.Services;

namespace Ixdalin.CloudConnector.Akka.WindowsPlatform.Actors;

/// <summary>
/// Cloud ServiceControllerWatcher <see cref="ReceiveActor"/>.
/// </summary>
public class CloudConnectorWatcher : ReceiveActor
{
    /// <summary>
    /// Used as the actor's name when ActorRegistry creates it.
    /// </summary>
    public const string Name = nameof(CloudConnectorWatcher);

    private readonly ILoggingAdapter _log;

    private readonly IActorRef _mediator;

    public CloudConnectorWatcher()
    {
        _log = Context.GetLogger();
        _mediator = DistributedPubSub.Get(Context.System).Mediator;

        var watcher = new ServiceControllerWatcher("Ixdalin.CloudConnector");
        // These handlers run on the watcher's pool thread, outside message processing, so they use
        // the mediator reference captured above instead of Context.
        watcher.OnStart += (_,_) => _mediator.Tell(new Publish(FetchRegistrationStatus.TOPIC, new FetchRegistrationStatus(Guid.NewGuid())));
        watcher.OnStop += (_,_) => _mediator.Tell(new Publish(RegistrationStatusUpdated.TOPIC, new RegistrationStatusUpdated(Guid.NewGuid(), Features.Register.RegistrationStatus.CLOUD_CONNECTOR_DOWN)));
    }

    /// <summary>
    /// Create <see cref="Props"/> for actor <see cref="CloudConnectorWatcher"/>.
    /// </summary>
    /// <returns><see cref="Props"/>.</returns>
    public static new Props CreateProps()
    {
        return Props.Create<CloudConnectorWatcher>();
    }
}
