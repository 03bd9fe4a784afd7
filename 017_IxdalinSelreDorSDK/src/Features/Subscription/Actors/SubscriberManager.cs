using Akka.Actor;
using Akka.Cluster.Tools.PublishSubscribe;
using Akka.Event;

using Ixdalin.SelreDor.SDK.Extensions;
using Ixdalin.SelreDor.SDK.Features.Software.Messages.Events;
using Ixdalin.SelreDor.SDK.Features.Subscription.Messages.Commands;
using Ixdalin.SelreDor.SDK.Features.Subscription.Messages.Events;
using Ixdalin.SelreDor.SDK.Services.Contract;

namespace Ixdalin.SelreDor.SDK.Features.Subscription.Actors;

/// <summary>
/// Subscribes this node to the service's SubscriptionManager (again every few seconds until it is
/// answered), keeps the subscription alive with heartbeats at half the interval the service allows,
/// and publishes each pushed event on the local pub-sub under its topic.
/// </summary>
public sealed class SubscriberManager : ReceiveActor, IWithTimers
{
    public const string Name = nameof(SubscriberManager);

    private static readonly TimeSpan SUBSCRIBE_RETRY = TimeSpan.FromSeconds(5);

    private readonly ILoggingAdapter _log;
    private readonly IActorRef _mediator;
    private readonly ISelreDorSubscriptionHandler _selreDorHandler;

    public ITimerScheduler Timers { get; set; } = null!;

    public SubscriberManager(ISelreDorSubscriptionHandler selreDorHandler)
    {
        ArgumentNullException.ThrowIfNull(selreDorHandler);
        _selreDorHandler = selreDorHandler;
        _log = Context.GetLogger();
        _mediator = DistributedPubSub.Get(Context.System).Mediator;

        // The timers send these to Self; they go on to the service with Self as sender.
        Receive<SelreDorSubscribe>(msg => _selreDorHandler.PublishMessage(Context, msg, Self));
        Receive<SelreDorHeartbeat>(msg => _selreDorHandler.PublishMessage(Context, msg, Self));

        Receive<SelreDorSubscribed>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);
            Timers.Cancel(nameof(SelreDorSubscribe));
            Timers.StartPeriodicTimer(nameof(SelreDorHeartbeat), new SelreDorHeartbeat(msg.CorrelationId), msg.MaxIntervalHeartBeat / 2);
        });

        Receive<InstallationStatusChanged>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);
            _mediator.Tell(new Publish(InstallationStatusChanged.TOPIC, msg));
        });

        Receive<MappedPackagesInstalled>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);
            _mediator.Tell(new Publish(MappedPackagesInstalled.TOPIC, msg));
        });
    }

    protected override void PreStart()
    {
        var subscribe = new SelreDorSubscribe(Guid.NewGuid());
        Self.Tell(subscribe);
        Timers.StartPeriodicTimer(nameof(SelreDorSubscribe), subscribe, SUBSCRIBE_RETRY);

        base.PreStart();
    }

    protected override void PostStop()
    {
        _selreDorHandler.PublishMessage(Context, new SelreDorUnsubscribe(Guid.NewGuid()), Self);

        base.PostStop();
    }
}
