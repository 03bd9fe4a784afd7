/*
 * Relays package-installation traffic between cluster pub-sub topics, the SDK install package
 * manager and the UI installer actor. The actor subscribes to three topics through the
 * DistributedPubSub mediator and turns install requests into InstallPackage commands. It converts
 * each InstallationStatusChanged into an InstallationUpdated, caches it and tells it to the
 * installer actor. The cached update answers MapInstallationInProgress queries until a finished
 * update clears it and publishes InstallationFinished. On start it also asks the manager for the
 * current installation under a new correlation id.
 */
#region using directives

using Akka.Actor;
using Akka.Cluster.Tools.PublishSubscribe;
using Akka.Event;
using Akka.Hosting;
using Ixdalin.Foundation;
using Ixdalin.Foundation.Collections.Generic;
using Ixdalin.SelreDor.SDK;
using Ixdalin.SelreDor.SDK.Extensions;
using Ixdalin.SelreDor.SDK.Features.Software.Actors;
using Ixdalin.SelreDor.SDK.Features.Software.Messages.Commands;
using Ixdalin.SelreDor.SDK.Features.Software.Messages.Events;
using SelreDor.UI.Akka.Features.Installation.Actors;
using SelreDor.UI.Akka.Features.Installation.Messages.Commands;
using SelreDor.UI.Akka.Features.Installation.Messages.Events;
using SelreDor.UI.Akka.Features.OperationMode.Services;
using SelreDor.UI.Akka.Services.Contract;
using InstallPackageElement = SelreDor.UI.Akka.Features.Installation.Messages.Commands.InstallPackageElement;
using InstallPackageManager = Ixdalin.SelreDor.SDK.Features.Software.Actors.InstallPackageManager;
using DownloadDetails = SelreDor.UI.Akka.Features.Installation.Messages.Events.DownloadDetails;
using InstallationStatusChanged = Ixdalin.SelreDor.SDK.Features.Software.Messages.Events.InstallationStatusChanged;

#endregion

namespace SelreDor.UI.Akka.SDK.Actors;

internal sealed class PackageInstallationMapActor : ReceiveActor
{
    public const string NAME = nameof(PackageInstallationMapActor);

    private readonly IActorRef _mediator;
    private readonly ISelreDorUIAkkaActorFactory _actorFactory;
    private readonly IOperationModeService _operationModeService;

    private readonly IActorRef _installPackageManager;
    private readonly IActorRef _installerActor;

    private readonly ILoggingAdapter _log;
    /// <summary>
    /// Latest update sent to the installer actor, or null when none is cached; every status change
    /// replaces it, and it is cleared once an update reports Finished.
    /// </summary>
    private InstallationUpdated _installationUpdate;

    private readonly string[] _topicsSubscribe =
    {
        InstallationStatusChanged.TOPIC,
        InstallPackageElement.TOPIC,
        MapInstallationInProgress.TOPIC
    };

    public PackageInstallationMapActor(
        ISelreDorUIAkkaActorFactory actorFactory,
        IOperationModeService operationModeService,
        IRequiredActor<InstallPackageManager> installPackageManager,
        IRequiredActor<InstallerActor> installerActor)
    {
        _actorFactory = actorFactory.ThrowIfNull(nameof(actorFactory));
        _operationModeService = operationModeService.ThrowIfNull(nameof(operationModeService));

        _installPackageManager = installPackageManager.ActorRef;
        _installerActor = installerActor.ActorRef;

        _log = Context.GetLogger();
        _mediator = DistributedPubSub.Get(Context.System).Mediator;
        Become(Ready);
    }

    /// <summary>
    /// base.Unhandled is not called, so unmatched messages are only logged at debug level.
    /// </summary>
    protected override void Unhandled(object message)
    {
        _log.Debug("Message Unhandled " + message.GetType().Name);
    }

    protected override void PreStart()
    {
        _log.Debug("Started.");
        // Subscriptions are messages to the mediator; PostStop sends the matching Unsubscribe for
        // each topic in the same array.
        _topicsSubscribe.ForEach(topic =>
            _mediator.Tell(new Subscribe(topic, Self))
        );
        // Asks the manager for any installation already in progress, with this actor as the sender
        // of the request.
        _installPackageManager.Tell(new MapCurrentInstallation(Guid.NewGuid()));
        base.PreStart();
    }

    protected override void PostStop()
    {
        _log.Debug("Stopped.");
        _topicsSubscribe.ForEach(topic =>
            _mediator.Tell(new Unsubscribe(topic, Self))
        );
        base.PostStop();
    }

    private void Ready()
    {
        Receive<InstallPackageElement>(msg =>
        {
            // The third argument appends a fresh GUID to the package name, e.g. package "core"
            // gives "core-" followed by the GUID, so repeated installs of one package get distinct
            // values.
            var command = new InstallPackage
            (
                msg.CorrelationId,
                msg.Timeout,
                $"{msg.Package.Name}-{Guid.NewGuid()}",
                new Ixdalin.SelreDor.SDK.Features.Software.DTOs.PackageElement(msg.Package.Name, msg.Package.Version),
                msg.MetadataURL,
                msg.MetadataFileSHA256,
                msg.BinariesURL
            );
            _installPackageManager.Tell(command);
        });
        Receive<InstallationStatusChanged>(msg =>
        {
            _log.ReceiveMessageInfo(NAME, msg, Sender);
            // Installing updates carry no status or download details. Downloading updates add the
            // download details. Any other status is converted with ConvertToOperation.
            if (InstallationStatus.INSTALLING.Equals(msg.Status))
            {
                _installationUpdate = new InstallationUpdated(
                    msg.Package.Name,
                    msg.Package.Version,
                    msg.Package.DisplayName,
                    msg.Progress,
                    msg.SubPackage.DisplayName,
                    msg.Timeout,
                    msg.CorrelationId
                );
            }
            else if (InstallationStatus.DOWNLOADING.Equals(msg.Status))
            {
                // Reads msg.DownloadDetails directly and copies its three values into the UI's
                // DownloadDetails type.
                _installationUpdate = new InstallationUpdated(
                    msg.Package.Name,
                    msg.Package.Version,
                    msg.Package.DisplayName,
                    msg.Progress,
                    msg.SubPackage.DisplayName,
                    new DownloadDetails(
                        msg.DownloadDetails.SubPackageSizeInMB,
                        msg.DownloadDetails.SubPackageProgress,
                        msg.DownloadDetails.GlobalProgress
                    ),
                    msg.Timeout,
                    msg.CorrelationId
                );
            }
            else
            {
                _installationUpdate = new InstallationUpdated(
                    msg.Package.Name,
                    msg.Package.Version,
                    msg.Package.DisplayName,
                    msg.Status.ConvertToOperation(),
                    msg.Progress,
                    msg.SubPackage.DisplayName,
                    msg.Timeout,
                    msg.CorrelationId
                );
            }
            // The installer actor receives every update, including the finished one, before the
            // cache is cleared.
            _installerActor.Tell(_installationUpdate);
            if (_installationUpdate.Finished)
            {
                // The false argument sends the event to every subscriber of the topic rather than
                // one per group; clearing the cache afterwards makes later queries fall back to
                // the manager.
                _mediator.Tell(
                    new Publish("InstallationFinished", new InstallationFinished(msg.CorrelationId), false));
                _installationUpdate = null;
            }
        });
        Receive<MapInstallationInProgress>(msg =>
        {
            // With nothing cached, the query gets no direct answer: the manager is asked to map
            // the current installation under the query's correlation id, with this actor as
            // sender. Otherwise the cached update goes back to the querying sender.
            if (_installationUpdate is null)
            {
                _installPackageManager.Tell(new MapCurrentInstallation(msg.CorrelationId));
            }
            else
            {
                Sender.Tell(_installationUpdate);
            }
        });
    }
}
