/*
 * Asks the SelreDor target for the map of installed packages and republishes each
 * MappedPackagesInstalled reply on the pub/sub topic of that name. A MapPackagesInstalled moves
 * the actor from Ready to Busy and schedules a CancelOperation to Self after the request's
 * Timeout. In Busy, whichever comes first ends the operation and returns to Ready. A reply cancels
 * the timer and is published, while the timeout publishes an error result instead.
 */
using Akka.Actor;
using Akka.Cluster.Tools.PublishSubscribe;
using Akka.Logger.Serilog;
using Ixdalin.Foundation.Akka.LogHandler;
using Ixdalin.SelreDor.SDK.Messages.Commands;
using Ixdalin.SelreDor.SDK.Messages.Events;

namespace Ixdalin.SelreDor.SDK.Akka.Actors;

internal class PackagesInstalledActor : ReceiveActor
{
    public const string NAME = "PackagesInstalledActor";
    private readonly ILogging _log;
    private readonly IActorRef _mediator;
    private readonly ICanTell _selredor;
    /// <summary>
    /// Pending timeout handle, which stays null until the first request.
    /// </summary>
    private ICancelable? _operationTask;

    public PackagesInstalledActor()
    {
        _log = new Logging(NAME, Context.GetLogger<SerilogLoggingAdapter>());
        _mediator = DistributedPubSub.Get(Context.System).Mediator;
        _selredor = SelreDorActorRefs.GetServiceBusActor(Context);
        Become(Ready);
    }

    /// <summary>
    /// this() runs first and sets _selredor from the service bus; this body then replaces it.
    /// </summary>
    public PackagesInstalledActor(ICanTell selredor) : this()
    {
        _selredor = selredor;
    }

    public static Props CreateProps() => Props.Create<PackagesInstalledActor>();

    internal static Props CreateProps(ICanTell selredor) => Props.Create<PackagesInstalledActor>(selredor);

    protected override void PreStart()
    {
        _log.Debug("Started.");
        base.PreStart();
    }

    protected override void PostStop()
    {
        _log.Debug("Stopped.");
        base.PostStop();
    }

    void Ready()
    {
        Receive<MapPackagesInstalled>(msg =>
        {
            _log.Info(nameof(MapPackagesInstalled), $"RequesterId: {msg.RequesterId} - Timeout: {msg.Timeout}");
            Become(Busy);
            SetOperationScheduler(msg);
            // Sending with Self routes the reply back to this actor, where the Busy handlers
            // receive it.
            _selredor.Tell(msg, Self);
        });

        // A reply that arrives while Ready, such as one that comes after a timeout, is still
        // published.
        Receive<MappedPackagesInstalled>(msg =>
        {
            _log.Info(nameof(MappedPackagesInstalled), nameof(Ready), $"RequesterId: {msg.RequesterId} - Ok: {msg.Info.IsOk} - Error: {msg.Info.IsError}");
            _mediator.Tell(new Publish(nameof(MappedPackagesInstalled), msg));
        });
    }

    void Busy()
    {
        Receive<CancelOperation>(msg =>
        {
            _log.Info(nameof(CancelOperation), $"RequesterId: {msg.RequesterId}");
            // The timeout is reported as a MappedPackagesInstalled built from an exception, so
            // subscribers receive it on the same topic as real results.
            var err = new MappedPackagesInstalled(msg.RequesterId, new Exception("Operation Timeout Expired"));
            _mediator.Tell(new Publish(nameof(MappedPackagesInstalled), err));
            Become(Ready);
        });

        Receive<MappedPackagesInstalled>(msg =>
        {
            _log.Info(nameof(MappedPackagesInstalled), nameof(Busy), $"RequesterId: {msg.RequesterId} - Ok: {msg.Info.IsOk} - Error: {msg.Info.IsError}");
            // Any reply, whether success or error, counts as final here. CancelIfNotNull skips the
            // call when no timer has been set.
            _operationTask.CancelIfNotNull();
            _mediator.Tell(new Publish(nameof(MappedPackagesInstalled), msg));
            Become(Ready);
        });
    }

    private void SetOperationScheduler(MapPackagesInstalled msg)
    {
        _operationTask = Context.System.Scheduler.ScheduleTellOnceCancelable(msg.Timeout, Self, new CancelOperation(msg.RequesterId), ActorRefs.NoSender);
    }
}
