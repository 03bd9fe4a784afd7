/*
 * Performs one package description mapping per command and answers the sender with a
 * PackageDescriptionMapped event carrying the same correlation ID. A non-null service result is
 * passed on; a null result is replaced by a MapPackageDescriptionFailed. A failure that leads to a
 * restart also produces a failure reply.
 */
using Akka.Actor;
using Akka.Event;

using Ixdalin.Foundation;

using SelreDor.UI.Akka.Features.SoftwarePackages.Messages.Commands;
using SelreDor.UI.Akka.Features.SoftwarePackages.Messages.Events;
using SelreDor.UI.Akka.Features.SoftwarePackages.Services.Contract;

namespace SelreDor.UI.Akka.Features.SoftwarePackages.Actors.PackageDescription;

internal sealed class PackageDescriptionMapActor : ReceiveActor {
    public const string NAME = "PackageDescriptionMapActor";

    private readonly ILoggingAdapter _log;

    private readonly IPackageDescriptionService _packageDescriptionService;

    public PackageDescriptionMapActor(IPackageDescriptionService packageDescriptionService) {
        _log = Logging.GetLogger(Context);
        _packageDescriptionService = packageDescriptionService.ThrowIfNull(nameof(packageDescriptionService));
        Become(Ready);
    }

    public static Props CreateProps(IPackageDescriptionService packageDescriptionService) =>
        Props.Create(() => new PackageDescriptionMapActor(packageDescriptionService));

    protected override void Unhandled(object message) => _log.Debug("Message Unhandled " + message.GetType().Name);

    protected override void PreStart() {
        _log.Debug("started.");
    }

    protected override void PostStop() {
        _log.Debug("stopped.");
    }

    /// <summary>
    /// When the actor restarts after a MapPackageDescription threw, the exception message goes back
    /// as a failure, so the waiting requestor still gets a result with its correlation ID.
    /// </summary>
    protected override void PreRestart(Exception cause, object message) {
        if (message is MapPackageDescription mapCmd) {
            Sender.Tell(new PackageDescriptionMapped(mapCmd.CorrelationId, new MapPackageDescriptionFailed(cause.Message)));
        }

        base.PreRestart(cause, message);
    }

    private void Ready() {
        Receive<MapPackageDescription>(msg => {
            var result = _packageDescriptionService.MapPackageDescriptionValues(msg.Content);

            // A null result from the service is reported as a failure with a fixed message instead
            // of being forwarded.
            if (result != null) {
                Sender.Tell(new PackageDescriptionMapped(msg.CorrelationId, result));
            } else {
                Sender.Tell(new PackageDescriptionMapped(msg.CorrelationId, new MapPackageDescriptionFailed("Failed to map package description values.")));
            }
        });
    }
}
