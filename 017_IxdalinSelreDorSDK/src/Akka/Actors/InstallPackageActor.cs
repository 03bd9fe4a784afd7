/*
 * Runs one package installation at a time. An InstallPackage request is forwarded to the SelreDor
 * target, and each PackageInstallationUpdated that comes back is republished on the distributed
 * pub/sub topic named after that message type. The actor has two behaviors, Ready and Busy. A
 * request or a resume switches to Busy and schedules a CancelInstallOperation to Self after the
 * message's Timeout. In Busy, an update with a final status cancels that timer and returns to
 * Ready; if the timer fires first, a FINISH_ERROR update is published and the actor also returns
 * to Ready.
 */
using Akka.Actor;
using Akka.Cluster.Tools.PublishSubscribe;
using Akka.Logger.Serilog;
using Ixdalin.Foundation.Akka.LogHandler;
using Ixdalin.SelreDor.SDK.Messages.Commands;
using Ixdalin.SelreDor.SDK.Messages.Events;

namespace Ixdalin.SelreDor.SDK.Akka.Actors;

internal class InstallPackageActor : ReceiveActor
{
    public const string NAME = "InstallPackageActor";
    private readonly ILogging _log;
    private readonly IActorRef _mediator;
    public readonly ICanTell _selredor;
    /// <summary>
    /// Handle for the pending timeout message. It is replaced each time Busy is entered and
    /// cancelled only when an update with a final status arrives.
    /// </summary>
    private ICancelable? _operationTask;

    /// <summary>
    /// Statuses that end an installation. Any other status, such as a progress report, is published
    /// and leaves the actor Busy.
    /// </summary>
    private readonly IEnumerable<InstallationStatus> finalStatus = new List<InstallationStatus>
    { InstallationStatus.FINISH_ERROR, InstallationStatus.FINISH_ERROR_ALREADYUPDATED, InstallationStatus.FINISH_ERROR_METADATA,
        InstallationStatus.FINISH_SUCCESS};

    public InstallPackageActor()
    {
        _log = new Logging(NAME, Context.GetLogger<SerilogLoggingAdapter>());
        _mediator = DistributedPubSub.Get(Context.System).Mediator;
        _selredor = SelreDorActorRefs.GetServiceBusActor(Context);
        // Sets the starting behavior, so the first message is matched against Ready's handlers.
        Become(Ready);
    }

    /// <summary>
    /// this() runs first and sets _selredor from the service bus; this body then replaces it with the
    /// given target.
    /// </summary>
    public InstallPackageActor(ICanTell selredor) : this()
    {
        _selredor = selredor;
    }

    public static Props CreateProps() => Props.Create<InstallPackageActor>();

    internal static Props CreateProps(ICanTell selredor) => Props.Create<InstallPackageActor>(selredor);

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
        Receive<InstallPackage>(msg =>
        {
            _log.Info(nameof(InstallPackage), $"RequesterId: {msg.RequesterId} - CorrelationId: {msg.CorrelationId} - Package Name: {msg.Package.Name} - Package Version: {msg.Package.Version}");
            // Become applies only from the next message on, so the timer and the forward below
            // still run in this handler. While Busy, a further InstallPackage matches no handler
            // and is left unhandled.
            Become(Busy);
            SetOperationScheduler(msg);
            // Self is passed as the sender so that SelreDor's updates come back to this actor and
            // reach the Busy handlers.
            _selredor.Tell(msg, Self);
        });

        // Updates that arrive outside an operation are still published, without touching the timer
        // or the behavior.
        Receive<PackageInstallationUpdated>(msg =>
        {
            _log.Info(nameof(PackageInstallationUpdated), nameof(Ready),
                $"CorrelationId: {msg.CorrelationId} - RequesterId: {msg.RequesterId} - Package Name: {msg.Package.Name} - Package Version: {msg.Package.Version} - Status: {msg.Status} - Progress: {msg.Progress} - Message: {msg.Message}");
            _mediator.Tell(new Publish(nameof(PackageInstallationUpdated), msg));
        });

        Receive<ResumeInstallPackage>(msg =>
        {
            _log.Info(nameof(ResumeInstallPackage), $" RequesterId: {msg.RequesterId} - Package Name: {msg.Package.Name} - Package Version: {msg.Package.Version}");
            // Unlike InstallPackage, nothing is told to SelreDor here. Only Busy and the timeout
            // are set up, so that later updates are handled as part of an operation.
            Become(Busy);
            SetOperationScheduler(msg);
        });
    }

    void Busy()
    {
        Receive<CancelInstallOperation>(msg =>
        {
            _log.Info(nameof(CancelInstallOperation), $"CorrelationId: {msg.CorrelationId} - RequesterId: {msg.RequesterId} - Package Name: {msg.Package.Name} - Package Version: {msg.Package.Version}");
            // The published update always reports a progress of 0.0.
            var finishMessage = new PackageInstallationUpdated(msg.RequesterId, msg.CorrelationId, msg.Package,
                                                               InstallationStatus.FINISH_ERROR, 0.0, "Operation Timeout Expired");
            _mediator.Tell(new Publish(nameof(PackageInstallationUpdated), finishMessage));
            Become(Ready);
        });

        Receive<PackageInstallationUpdated>(msg =>
        {
            _log.Info(nameof(PackageInstallationUpdated), nameof(Busy),
                $"CorrelationId: {msg.CorrelationId} - RequesterId: {msg.RequesterId} - Package Name: {msg.Package.Name} - Package Version: {msg.Package.Version} - Status: {msg.Status} - Progress: {msg.Progress} - Message: {msg.Message}");
            // For example, FINISH_SUCCESS cancels the timer and returns to Ready, while a status
            // outside finalStatus is only published.
            if (finalStatus.Contains(msg.Status))
            {
                _operationTask?.Cancel();
                Become(Ready);
            }
            _mediator.Tell(new Publish(nameof(PackageInstallationUpdated), msg));
        });
    }

    private void SetOperationScheduler(InstallPackage msg)
    {
        // With a Timeout of 30 seconds, CancelInstallOperation reaches Self 30 seconds later
        // unless it is cancelled first. NoSender gives the message no reply target.
        _operationTask = Context.System.Scheduler.ScheduleTellOnceCancelable(msg.Timeout, Self, new CancelInstallOperation(msg.RequesterId, msg.CorrelationId, msg.Package), ActorRefs.NoSender);
    }

    private void SetOperationScheduler(ResumeInstallPackage msg)
    {
        // The timeout message's correlation id is the RequesterId's string form, and the
        // FINISH_ERROR update published on timeout then carries that value.
        _operationTask = Context.System.Scheduler.ScheduleTellOnceCancelable(msg.Timeout, Self, new CancelInstallOperation(msg.RequesterId, msg.RequesterId.ToString(), msg.Package), ActorRefs.NoSender);
    }
}
