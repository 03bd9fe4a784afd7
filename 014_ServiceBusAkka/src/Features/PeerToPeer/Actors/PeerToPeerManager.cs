/*
 * Bridges SDK-facing device requests to topics on the cluster's distributed pub-sub mediator and
 * routes the answers back to whoever asked. Each incoming request records its sender's actor path
 * under the request's correlation id, then republishes an internal command on a topic. Answers
 * arriving on the subscribed topics are matched by correlation id, converted into SDK result
 * messages and sent to the stored path through an actor selection. The id-to-path table is written
 * to IDataPersistence after every change, and the constructor reloads it. Most entries are removed
 * after one reply; package installation entries stay until a finishing status arrives.
 */
using Akka.Actor;
using Akka.Cluster.Tools.PublishSubscribe;
using Akka.Event;
using Akka.Util.Internal;
using ServiceBus.Akka.Extensions;
using ServiceBus.Akka.Features.PeerToPeer.DTO;
using ServiceBus.Akka.Features.PeerToPeer.Messages.Commands;
using ServiceBus.Akka.Features.PeerToPeer.Messages.Events;
using ServiceBus.Akka.Features.Subscription.DTO;
using ServiceBus.Akka.Features.Subscription.Messages.Commands;
using ServiceBus.Akka.Services.Contract;
using Ixdalin.SelreDor.SDK;
using Ixdalin.SelreDor.SDK.Extensions;
using Ixdalin.SelreDor.SDK.Features.Hardware.DTO;
using Ixdalin.SelreDor.SDK.Features.Hardware.Messages.Commands;
using Ixdalin.SelreDor.SDK.Features.Hardware.Messages.Events;
using Ixdalin.SelreDor.SDK.Features.Operation.DTOs;
using Ixdalin.SelreDor.SDK.Features.Operation.Messages.Commands;
using Ixdalin.SelreDor.SDK.Features.Operation.Messages.Events;
using Ixdalin.SelreDor.SDK.Features.OperatingSystem;
using Ixdalin.SelreDor.SDK.Features.Software.DTOs;
using Ixdalin.SelreDor.SDK.Features.Software.Messages.Commands;
using Ixdalin.SelreDor.SDK.Features.Software.Messages.Events;
using InstallationStatusChanged = ServiceBus.Akka.Features.Subscription.Messages.Events.PackageInstallationStatusChanged;
using CollectedPackagesInstalled = ServiceBus.Akka.Features.Subscription.Messages.Events.CollectedPackagesInstalled;

namespace ServiceBus.Akka.Features.PeerToPeer.Actors;

/// <summary>
/// Actor responsible for handling device mapping requests and delegating them to the appropriate handlers.
/// </summary>
public class PeerToPeerManager : ReceiveActor
{
    #region Fields and constants

    /// <summary>
    /// Used as the source name passed to every ReceiveMessageInfo log call.
    /// </summary>
    public const string Name = nameof(PeerToPeerManager);

    private readonly ILoggingAdapter _log;
    private readonly IActorRef _mediator;

    private readonly IDataPersistence _dataPersistence;

    /// <summary>
    /// Pending requests, keyed by correlation id, holding the requester's actor path as a string
    /// rather than an IActorRef so the table can be persisted and reloaded. The response handlers
    /// consult this table to decide whether a message is for this actor.
    /// </summary>
    private readonly IDictionary<Guid, string> _requesters;

    /// <summary>
    /// Topics subscribed to in PreStart and unsubscribed from in PostStop; the response handlers
    /// below only see messages published on these topics.
    /// </summary>
    private readonly string[] _topicsSubscribe =
    [
        MappedSystemHardware.TOPIC, MappedSystemNetworkInterfaces.TOPIC, MappedSystemOperationMode.TOPIC,
        SystemOperationModePersisted.TOPIC, CollectedPackagesInstalled.TOPIC, InstallationStatusChanged.TOPIC,
        "MappedOperatingSystem"
    ];

    #endregion

    #region Constructors

    /// <summary>
    /// Constructs a new instance of the <see cref="PeerToPeerManager"/> actor class.
    /// </summary>
    public PeerToPeerManager(IDataPersistence dataPersistence)
    {
        // Checked before use because the constructor immediately reads the persisted requester
        // table from it.
        ArgumentNullException.ThrowIfNull(dataPersistence);

        _dataPersistence = dataPersistence;

        _log = Context.GetLogger();

        _mediator = DistributedPubSub.Get(Context.System).Mediator;

        // Restores the requester table saved by earlier SaveRequesters calls, so answers to
        // requests recorded before this instance started can still be routed.
        _dataPersistence.TryGetRequesters(out _requesters);

        // A missing or null stored table leaves an empty dictionary, so later ContainsKey and
        // TryAdd calls always have a table to work on.
        if (_requesters == null || _requesters == null)
            _requesters = new Dictionary<Guid, string>();

        // Each request handler follows the same sequence: log, remember the sender under the
        // correlation id, then publish the internal command with that same id. The sender must be
        // saved before publishing, so an answer that arrives quickly still finds its requester.
        Receive<Ixdalin.SelreDor.SDK.Features.OperatingSystem.MapDeviceOperatingSystem>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);

            SaveRequester(msg.CorrelationId, Sender);

            var mapDeviceHardware = new Messages.Commands.MapOperatingSystem(msg.CorrelationId);

            _mediator.Tell(new Publish(Messages.Commands.MapOperatingSystem.TOPIC, mapDeviceHardware));
        });

        // The error and success handlers for one response type are separate registrations with
        // predicates. ReceiveActor tries them in registration order, and the first match wins. A
        // response whose correlation id is not pending matches neither and goes unhandled, which
        // drops stray or repeated answers.
        Receive<MappedOperatingSystem>(
            msg => _requesters.ContainsKey(msg.CorrelationId) && msg.Outcome.IsError,
            msg =>
            {
                _log.ReceiveMessageInfo(Name, msg, Sender);

                var mappedDeviceOperationMode =
                    new Ixdalin.SelreDor.SDK.Features.OperatingSystem.DeviceOperatingSystemMapped(msg.CorrelationId,
                        Ixdalin.Foundation.Result.Error<OperationSystemDetails>(msg.Outcome.Error));

                ReplyRequester(msg.CorrelationId, mappedDeviceOperationMode);
            });

        // On success, the outcome's fields are copied one by one into the SDK's
        // OperationSystemDetails. The result is then wrapped in an Ok result, so the requester
        // always receives a DeviceOperatingSystemMapped whatever the outcome.
        Receive<MappedOperatingSystem>(
            msg => _requesters.ContainsKey(msg.CorrelationId) && msg.Outcome.IsOk,
            msg =>
            {
                _log.ReceiveMessageInfo(Name, msg, Sender);

                var opSysDetails = new OperationSystemDetails(msg.Outcome.Ok.Name,
                                                     msg.Outcome.Ok.Version,
                                                     msg.Outcome.Ok.BuildNumber,
                                                     msg.Outcome.Ok.PatchLevel,
                                                     msg.Outcome.Ok.InstallDate);

                var mappedDeviceOperatingSystem = new Ixdalin.SelreDor.SDK.Features.OperatingSystem.DeviceOperatingSystemMapped(msg.CorrelationId, Ixdalin.Foundation.Result.Ok<OperationSystemDetails>(opSysDetails) );

                ReplyRequester(msg.CorrelationId, mappedDeviceOperatingSystem);
            });

        // The hardware request reuses the save-then-publish pattern; only the internal command
        // type and its topic differ.
        Receive<MapDeviceHardware>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);

            SaveRequester(msg.CorrelationId, Sender);

            var mapDeviceHardware = new Messages.Commands.MapSystemHardware(msg.CorrelationId);

            _mediator.Tell(new Publish(Messages.Commands.MapSystemHardware.TOPIC, mapDeviceHardware));
        });

        Receive<MappedSystemHardware>(
            msg => _requesters.ContainsKey(msg.CorrelationId) && msg.Outcome.IsError,
            msg =>
            {
                _log.ReceiveMessageInfo(Name, msg, Sender);

                // The error result passes through unchanged. The requester receives the same
                // MappedDeviceHardware type on both paths and must inspect it to tell failure from
                // success.
                var mappedDeviceHardware = new MappedDeviceHardware(msg.CorrelationId, msg.Outcome.Error);

                ReplyRequester(msg.CorrelationId, mappedDeviceHardware);
            });

        Receive<MappedSystemHardware>(
            msg => _requesters.ContainsKey(msg.CorrelationId) && msg.Outcome.IsOk,
            msg =>
            {
                _log.ReceiveMessageInfo(Name, msg, Sender);

                // Copies the internal hardware record into the SDK's DeviceHardwareDetails field
                // by field. A field added on one side must be added here too, or it never reaches
                // the requester.
                var deviceHardware = new DeviceHardwareDetails(msg.Outcome.Ok.Manufacturer,
                                                     msg.Outcome.Ok.SerialNumber,
                                                     msg.Outcome.Ok.Model,
                                                     msg.Outcome.Ok.SystemSKU,
                                                     msg.Outcome.Ok.HostName,
                                                     msg.Outcome.Ok.Cpu,
                                                     msg.Outcome.Ok.Ram,
                                                     msg.Outcome.Ok.ChassisType,
                                                     msg.Outcome.Ok.FamilyName,
                                                     msg.Outcome.Ok.Ctn);

                var mappedDeviceHardware = new MappedDeviceHardware(msg.CorrelationId, deviceHardware);

                ReplyRequester(msg.CorrelationId, mappedDeviceHardware);
            });

        Receive<MapDeviceNetworkInterfaces>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);

            SaveRequester(msg.CorrelationId, Sender);

            var mapDeviceNetworkInterfaces = new MapSystemNetworkInterfaces(msg.CorrelationId);

            _mediator.Tell(new Publish(MapSystemNetworkInterfaces.TOPIC, mapDeviceNetworkInterfaces));
        });

        Receive<MappedSystemNetworkInterfaces>(
            msg => _requesters.ContainsKey(msg.CorrelationId) && msg.Outcome.IsError,
            msg =>
            {
                _log.ReceiveMessageInfo(Name, msg, Sender);

                var mappedDeviceNetworkInterfaces = new MappedDeviceNetworkInterfaces(msg.CorrelationId, msg.Outcome.Error);

                ReplyRequester(msg.CorrelationId, mappedDeviceNetworkInterfaces);
            });

        Receive<MappedSystemNetworkInterfaces>(
            msg => _requesters.ContainsKey(msg.CorrelationId) && msg.Outcome.IsOk,
            msg =>
            {
                _log.ReceiveMessageInfo(Name, msg, Sender);

                // Rebuilds the interface map under the same keys, converting each value into
                // DeviceNetworkInterfaceDetails. ToDictionary throws on a repeated key, which
                // would abort this handler before any reply is sent.
                var deviceNetworkInterfaces = msg.Outcome.Ok.ToDictionary(
                    kvp => kvp.Key,
                    kvp => new DeviceNetworkInterfaceDetails(kvp.Value.Name,
                                                             kvp.Value.IPv6,
                                                             kvp.Value.IPv4,
                                                             kvp.Value.MAC,
                                                             kvp.Value.Description));

                // Wrapped read-only so the requester cannot change the map it receives.
                var mappedDeviceNetworkInterfaces =
                    new MappedDeviceNetworkInterfaces(msg.CorrelationId, deviceNetworkInterfaces.AsReadOnly());

                ReplyRequester(msg.CorrelationId, mappedDeviceNetworkInterfaces);
            });

        // Reading the operation mode and persisting it (below) are separate request types with
        // separate topics. Both use the same requester table, so their correlation ids must not
        // collide.
        Receive<MapDeviceOperationMode>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);

            SaveRequester(msg.CorrelationId, Sender);

            var mapSystemOperationMode = new MapSystemOperationMode(msg.CorrelationId);

            _mediator.Tell(new Publish(MapSystemOperationMode.TOPIC, mapSystemOperationMode));
        });
        
        Receive<MappedSystemOperationMode>(
            msg => _requesters.ContainsKey(msg.CorrelationId) && msg.Outcome.IsError,
            msg =>
            {
                _log.ReceiveMessageInfo(Name, msg, Sender);

                var mappedDeviceOperationMode =
                    new MappedDeviceOperationMode(msg.CorrelationId, msg.Outcome.Error);

                ReplyRequester(msg.CorrelationId, mappedDeviceOperationMode);
            });

        Receive<MappedSystemOperationMode>(
            msg => _requesters.ContainsKey(msg.CorrelationId) && msg.Outcome.IsOk,
            msg =>
            {
                _log.ReceiveMessageInfo(Name, msg, Sender);

                // Only OperationMode is carried over; the mapped details hold that single value.
                var deviceOperationModeDetails = new DeviceOperationModeDetails(
                                                     msg.Outcome.Ok.OperationMode);

                var mappedDeviceOperationMode =
                    new MappedDeviceOperationMode(msg.CorrelationId, deviceOperationModeDetails);

                ReplyRequester(msg.CorrelationId, mappedDeviceOperationMode);
            });

        // Unlike the read requests, this command carries a payload: the requested operation mode
        // is forwarded inside PersistSystemOperationMode.
        Receive<PersistDeviceOperationMode>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);

            SaveRequester(msg.CorrelationId, Sender);

            var persistSystemOperationMode = new PersistSystemOperationMode(msg.CorrelationId, msg.OperationMode);

            _mediator.Tell(new Publish(PersistSystemOperationMode.TOPIC, persistSystemOperationMode));
        });

        Receive<SystemOperationModePersisted>(
            msg => _requesters.ContainsKey(msg.CorrelationId) && msg.Outcome.IsError,
            msg =>
            {
                _log.ReceiveMessageInfo(Name, msg, Sender);

                var deviceOperationModePersisted =
                    new DeviceOperationModePersisted(msg.CorrelationId, msg.Outcome.Error);

                ReplyRequester(msg.CorrelationId, deviceOperationModePersisted);
            });

        Receive<SystemOperationModePersisted>(
            msg => _requesters.ContainsKey(msg.CorrelationId) && msg.Outcome.IsOk,
            msg =>
            {
                _log.ReceiveMessageInfo(Name, msg, Sender);

                // The reply reports the mode found in the persisted outcome, not the mode that was
                // requested.
                var deviceOperationModeDetails = new DeviceOperationModeDetails(
                    msg.Outcome.Ok.OperationMode);

                var deviceOperationModePersisted =
                    new DeviceOperationModePersisted(msg.CorrelationId, deviceOperationModeDetails);

                ReplyRequester(msg.CorrelationId, deviceOperationModePersisted);
            });

        // The SDK request is answered by publishing a collect command. The answer arrives as
        // CollectedPackagesInstalled on a subscribed topic.
        Receive<MapPackagesInstalled>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);

            SaveRequester(msg.CorrelationId, Sender);

            var mapPackagesInstalled = new CollectPackagesInstalled(msg.CorrelationId);

            _mediator.Tell(new Publish(CollectPackagesInstalled.TOPIC, mapPackagesInstalled));
        });

        // This predicate checks only for a known correlation id and has no error branch. Every
        // collection result for a pending request is converted and answered, even an empty package
        // set, which yields an empty list.
        Receive<CollectedPackagesInstalled>(
            msg => _requesters.ContainsKey(msg.CorrelationId),
            msg =>
            {
                _log.ReceiveMessageInfo(Name, msg, Sender);

                // Convert PackageSummary to PackageDetails
                List<PackageDetails> packagesDetailsList = msg.Packages
                    .Select(kvp => new PackageDetails(kvp.Value.Name, kvp.Value.Version, kvp.Value.Owner))
                    .ToList();

                // Map to the message to reply
                MappedPackagesInstalled mappedPackages =
                    new MappedPackagesInstalled(msg.CorrelationId, packagesDetailsList.AsReadOnly());

                // Reply to the module
                ReplyRequester(msg.CorrelationId, mappedPackages);
            });

        // Installation is long-running. The requester saved here keeps receiving status updates
        // until a finishing status removes it, so it is not cleared after the first reply.
        Receive<InstallPackage>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);

            this.SaveRequester(msg.CorrelationId, Sender);

            // The SDK install request is flattened into SelreDorInstallCommand. It carries both
            // the request's correlation id and a separate installation correlation id, and the
            // status updates echo both back.
            SelreDorInstallCommand cmd = new SelreDorInstallCommand(msg.CorrelationId, msg.InstallationCorrelationId, msg.Package.Name, msg.Package.Version, msg.Timeout, msg.MetadataURL,
                                                               msg.MetadataFileSHA256, msg.BinariesURL);

            _mediator.Tell(new Publish(SelreDorInstallCommand.TOPIC, cmd));

            // Writes a visible banner to the log at Info level, marking where an install operation
            // begins.
            _log.Info(
                $"====================================================================================================================================================== INSTALL OPERATION START ");
        });

        Receive<InstallationStatusChanged>(
            msg => _requesters.ContainsKey(msg.CorrelationId),
            msg =>
            {
                _log.ReceiveMessageInfo(Name, msg, Sender);

                // Resolves the stored path directly instead of calling ReplyRequester, because
                // ReplyRequester would delete the entry after the first status.
                if (!_requesters.TryGetValue(msg.CorrelationId, out var requesterPath))
                    {
                        _log.Warning("Requester Not Found");
                        return;
                    }

                // The internal status is translated by name into the SDK status. This translated
                // value also decides below whether the request is finished.
                var mapStatus = ConvertToSDKInstallationStatus(msg.Status);
                // Two module descriptions are built: one for the package being changed, one for
                // the sub-package currently being installed.
                var changePackageModule = new PackageModule(msg.PackageName, msg.PackageVersion, msg.PackageDisplayName);
                var installPackageModule = new PackageModule(msg.SubPackageName, msg.SubPackageVersion, msg.SubPackageDisplayName);

                // Download progress is filled in only while the status is DOWNLOADING; for every
                // other status it is null, so msg.DownloadDetails is read only in that case.
                var downloadDetails = InstallationOperationStatus.DOWNLOADING.Equals(msg.Status)
                    ? new DownloadDetails(msg.DownloadDetails.SubPackageSizeInMB, msg.DownloadDetails.SubPackageProgress, msg.DownloadDetails.GlobalProgress)
                    : null;

                Ixdalin.SelreDor.SDK.Features.Software.Messages.Events.InstallationStatusChanged installStatus = new Ixdalin.SelreDor.SDK.Features.Software.Messages.Events.InstallationStatusChanged(msg.CorrelationId, msg.InstallationCorrelationId, changePackageModule, installPackageModule, mapStatus, msg.Progress,
                    msg.SenderMessage, msg.Timeout, downloadDetails);

                // Every status update goes to the same requester path, so the requester sees the
                // whole sequence of statuses for one installation.
                Context.ActorSelection(requesterPath).Tell(installStatus, Self);

                // Only FINISH_SUCCESS and FINISH_ERROR end tracking here. The other FINISH_ERROR_
                // variants from the conversion leave the entry in the table, and it is not
                // persisted again.
                if (mapStatus == InstallationStatus.FINISH_SUCCESS || mapStatus == InstallationStatus.FINISH_ERROR)
                {
                    _requesters.Remove(msg.CorrelationId);
                    _dataPersistence.SaveRequesters(_requesters);
                }
            });
    }

    #endregion

    #region Public staff

    /// <summary>
    /// Creates a new instance of the <see cref="PeerToPeerManager"/> actor <see cref="Props"/>.
    /// </summary>
    public static Props CreateProps(IDataPersistence dataPersistence)
    {
        // The persistence service is passed as a constructor argument when the actor is created
        // from these Props.
        return Props.Create<PeerToPeerManager>(dataPersistence);
    }

    #endregion

    #region Actor lifecycle methods

    protected override void PreStart()
    {
        // Subscribes before any message is processed, so answers published on these topics can
        // reach the handlers registered in the constructor.
        _topicsSubscribe.ForEach(topic => _mediator.Tell(new Subscribe(topic, Self)));

        base.PreStart();
    }

    protected override void PostStop()
    {
        // Unsubscribes on stop so the mediator no longer routes these topics to this actor.
        _topicsSubscribe.ForEach(topic => _mediator.Tell(new Unsubscribe(topic, Self)));

        base.PostStop();
    }

    #endregion

    #region Private staff

    private void SaveRequester(Guid correlationId, IActorRef sender)
    {
        // TryAdd fails when the id is already pending; the entry is then overwritten, so the
        // latest sender for a correlation id is the one that gets the reply.
        if (!_requesters.TryAdd(key: correlationId, value: sender.Path.ToString()))
            _requesters[correlationId] = sender.Path.ToString();

        // The whole table is saved after each change, keeping the stored copy in step with memory.
        _dataPersistence.SaveRequesters(_requesters);
    }

    private void ReplyRequester(Guid correlationId, object message)
    {
        // Both the predicates and this lookup read the table. A missing entry is logged as a
        // warning, and nothing is sent.
        if (!_requesters.TryGetValue(correlationId, out var requesterPath))
        {
            _log.Warning("Requester Not Found");
            return;
        }

        // The reply goes through an actor selection built from the stored path string, not through
        // a live reference. Self is the sender, so the requester sees this actor as the source.
        Context.ActorSelection(requesterPath).Tell(message, Self);

        // Removing the entry after a single reply means a later answer with the same id fails the
        // handler predicates and is not forwarded.
        _requesters.Remove(correlationId);
        _dataPersistence.SaveRequesters(_requesters);
    }

    /// <summary>
    /// Matches on the status's Name rather than on the instance. For example,
    /// FINISHED_ERROR_DOWNLOADING becomes FINISH_ERROR_DOWNLOAD_BINARIES, and any name not listed
    /// falls to the default FINISH_ERROR. In the install-status handler, that default also removes
    /// the requester entry.
    /// </summary>
    private Ixdalin.SelreDor.SDK.InstallationStatus ConvertToSDKInstallationStatus(InstallationOperationStatus status)
    {
        return status.Name switch
        {
            nameof(InstallationOperationStatus.STARTED) => Ixdalin.SelreDor.SDK.InstallationStatus.START,
            nameof(InstallationOperationStatus.PREPARING) => Ixdalin.SelreDor.SDK.InstallationStatus.PREPARING,
            nameof(InstallationOperationStatus.DOWNLOADING) => Ixdalin.SelreDor.SDK.InstallationStatus.DOWNLOADING,
            nameof(InstallationOperationStatus.INSTALLING) => Ixdalin.SelreDor.SDK.InstallationStatus.INSTALLING,
            nameof(InstallationOperationStatus.FINISHED_SUCCESS) => Ixdalin.SelreDor.SDK.InstallationStatus.FINISH_SUCCESS,
            nameof(InstallationOperationStatus.FINISHED_ERROR) => Ixdalin.SelreDor.SDK.InstallationStatus.FINISH_ERROR,
            nameof(InstallationOperationStatus.FINISHED_ERROR_ALREADYUPDATED) => Ixdalin.SelreDor.SDK.InstallationStatus.FINISH_ERROR_ALREADYUPDATED,
            nameof(InstallationOperationStatus.FINISHED_ERROR_METADATA) => Ixdalin.SelreDor.SDK.InstallationStatus.FINISH_ERROR_METADATA,
            nameof(InstallationOperationStatus.FINISHED_ERROR_TIMEOUT_METADATA) => Ixdalin.SelreDor.SDK.InstallationStatus.FINISH_ERROR_TIMEOUT_METADATA,
            nameof(InstallationOperationStatus.FINISHED_ERROR_DOWNLOADING) => Ixdalin.SelreDor.SDK.InstallationStatus.FINISH_ERROR_DOWNLOAD_BINARIES,
            _ => Ixdalin.SelreDor.SDK.InstallationStatus.FINISH_ERROR
        };
    }

    #endregion
}
