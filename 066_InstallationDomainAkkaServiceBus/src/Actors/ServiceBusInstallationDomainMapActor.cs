/*
 * Translates install-domain messages to service-bus messages and back over Akka distributed
 * pub-sub. It subscribes to a fixed list of topics when it starts. Each request or event it
 * receives is turned into the other side's message and published on a topic named after the
 * outgoing type. Package-collection requests become component-collection requests, collected
 * components return as package lists in both message generations, install requests become install
 * commands, and installation statuses become client statuses. The only state shared between
 * handlers is the dictionary of peer-to-peer installs, written when an install command arrives and
 * read on every status change.
 */
using Akka.Actor;
using Akka.Cluster.Tools.PublishSubscribe;
using Ixdalin.Foundation;
using Ixdalin.Foundation.Akka.LogHandler;
using Ixdalin.Foundation.Collections.Generic;
using InstallationDomain.Akka.DTO.Interface;
using InstallationDomain.Akka.Messages.Events;
using InstallationDomain.Akka.Messages.Queries;
using ServiceBus.Akka;
using ServiceBus.Akka.DTO;
using ServiceBus.Akka.DTO.Interface;
using ServiceBus.Akka.Messages.Commands;
using ServiceBus.Akka.Messages.Events;
using SharedDomain.Messages.Commands;
using PackageInstallationStatusChanged = ServiceBus.Akka.Features.Subscription.Messages.Events.PackageInstallationStatusChanged;
using Akka.Logger.Serilog;
using static ServiceBus.Akka.ClientOperationStatus;

namespace InstallationDomain.Akka.ServiceBus.Actors;

public class ServiceBusInstallationDomainMapActor : ReceiveActor
{
    public const string Name = "ServiceBusInstallationDomainMapActor";
    private readonly ILogging _log;
    private readonly IActorRef _mediator;
    /// <summary>
    /// Subscribed one by one in PreStart and unsubscribed in PostStop; a message published on any
    /// other topic never reaches this actor through the mediator.
    /// </summary>
    private readonly IEnumerable<string> _topicsSubscribe = new List<string>
        {
            nameof(CollectPackagesInstalled),
            
            nameof(ComponentsInstalledCollected),
            
            nameof(RequestInstallPackage),
            nameof(InstallationStatusChanged),
            global::ServiceBus.Akka.Features.Subscription.Messages.Commands.SelreDorInstallCommand.TOPIC
        };

    /// <summary>The installs the peer-to-peer manager requested, by correlation id, whose statuses go back in its generation.</summary>
    private readonly Dictionary<Guid, global::ServiceBus.Akka.Features.Subscription.Messages.Commands.SelreDorInstallCommand> _peerToPeerInstalls = new();

    public ServiceBusInstallationDomainMapActor()
    {
        // Both the logger and the mediator reference are set here, before PreStart runs, because
        // PreStart and every handler use them.
        _log = new Logging(Name, Context.GetLogger<SerilogLoggingAdapter>());
        _mediator = DistributedPubSub.Get(Context.System).Mediator;
        // Ready registers all Receive handlers, so they are in place before the first message is
        // processed.
        Become(Ready);
    }

    /// <summary>
    /// The actor takes no constructor arguments, so the Props carry none.
    /// </summary>
    public static Props CreateProps()
    {
        return Props.Create<ServiceBusInstallationDomainMapActor>();
    }

    protected override void PreStart()
    {
        _log.Debug( "started.");
        // One Subscribe per topic, with Self as the subscriber, so the mediator routes each
        // topic's publications to this actor.
        _topicsSubscribe.ForEach(topic => _mediator.Tell(new Subscribe(topic, Self)));
        
        base.PreStart();
    }

    protected override void PostStop()
    {
        _log.Debug( "stopped.");
        // Unsubscribing on stop removes this actor from each topic, so the mediator no longer
        // routes publications to it.
        _topicsSubscribe.ForEach(topic => _mediator.Tell(new Unsubscribe(topic, Self)));
        base.PostStop();
    }

    private void Ready()
    {
        Receive<CollectPackagesInstalled>(msg =>
        {
            _log.Info( nameof(CollectPackagesInstalled), $"RequesterId: {msg.RequestorId}");
            // The requester id is passed through unchanged, which lets the eventual
            // ComponentsInstalledCollected reply be matched to the original request.
            var request = new CollectComponentsInstalled(msg.RequestorId);
            _mediator.Tell(new Publish(nameof(CollectComponentsInstalled), request));
        });

        // The peer-to-peer manager's generation of the request, on the same topic: answered the same way.
        Receive<global::ServiceBus.Akka.Features.Subscription.Messages.Commands.CollectPackagesInstalled>(msg =>
            _mediator.Tell(new Publish(nameof(CollectComponentsInstalled), new CollectComponentsInstalled(msg.CorrelationId))));
        
        Receive<ComponentsInstalledCollected>(msg =>
        {
            _log.Info(nameof(ComponentsInstalledCollected), $"RequesterId: {msg.RequestorId}");
            
            // Keys come straight from the incoming components, and Add throws if a key repeats,
            // failing this message's handling.
            var packages = new Dictionary<string, IPackageRepresentation>();

            msg.Components.ForEach(component =>
            {
                _log.Info( $"Component Name: {component.Value.Name} - Component Version: {component.Value.Version} - Component Owner: {component.Value.Owner}");
                packages.Add(component.Key, ConvertToPackageRepresentation(component.Value));
            });
            
            // The response keeps the requester id taken from ComponentsInstalledCollected, closing
            // the loop started by CollectPackagesInstalled.
            var response = new CollectedPackagesInstalled(msg.RequestorId, packages);
            _mediator.Tell(new Publish(nameof(CollectedPackagesInstalled), response));
            // The same answer in the peer-to-peer manager's generation, which takes only its own type.
            _mediator.Tell(new Publish(nameof(CollectedPackagesInstalled),
                new global::ServiceBus.Akka.Features.Subscription.Messages.Events.CollectedPackagesInstalled(msg.RequestorId,
                    packages.Select(package => KeyValuePair.Create(package.Key,
                        new global::ServiceBus.Akka.Features.Subscription.DTO.PackageSummary(package.Value.Name, package.Value.Version, package.Value.Owner))))));
        });

        Receive<RequestInstallPackage>(msg =>
        {
            _log.Info(nameof(RequestInstallPackage),
                $"RequesterId: {msg.RequesterId} - CorrelationID: {msg.CorrelationId} - Package Name: {msg.Package.Name} - Package Version: {msg.Package.Version} - Package Owner: {msg.Package.Owner} - Timeout: {msg.Timeout} - MetadataURL: {msg.MetadataURL}");
            
            // The package's name and version plus the timeout and metadata URL become an install
            // command, with the requester and correlation ids kept in their own positions.
            var request = new SelreDorCommand(
                msg.RequesterId,
                CommandType.install,
                msg.Package.Name,
                msg.Package.Version,
                new SharedDomain.Timeout(msg.Timeout),
                msg.MetadataURL,
                msg.CorrelationId);
            _mediator.Tell(new Publish(nameof(SelreDorCommand), request));
        });
        
        // The peer-to-peer manager's generation of the install request: the same command, its correlation id as requester.
        Receive<global::ServiceBus.Akka.Features.Subscription.Messages.Commands.SelreDorInstallCommand>(msg =>
        {
            // Keyed by the correlation id, the same value then sent as the command's requester id.
            // Status events echo that requester id, which is how the lookup in the status handler
            // finds this entry. A repeated id overwrites the earlier entry.
            _peerToPeerInstalls[msg.CorrelationId] = msg;
            _mediator.Tell(new Publish(nameof(SelreDorCommand), new SelreDorCommand(msg.CorrelationId, CommandType.install, msg.PackageName,
                msg.PackageVersion, new SharedDomain.Timeout(msg.Timeout), msg.MetadataURL, msg.InstallationCorrelationId)));
        });

        Receive<InstallationStatusChanged>(msg =>
        {
            _log.Info( nameof(InstallationStatusChanged), $"RequesterId: {msg.RequesterId} - CorrelationID: {msg.CorrelationId} - Status: {msg.Status.Name}");
            
            // The correlation id comes first and the requester id second here, the reverse of the
            // order in the incoming event.
            var response = new RequestedInstallPackageStatus(
                msg.CorrelationId, 
                msg.RequesterId,
                ConvertToClientOperationStatus(msg.Status),
                msg.Status.Description);
            _mediator.Tell(new Publish(nameof(RequestedInstallPackageStatus), response));
            // The same status in the peer-to-peer manager's generation, for an install it requested.
            if (_peerToPeerInstalls.TryGetValue(msg.RequesterId, out var install))
            {
                // The module supplies the component name and version, and the stored install
                // supplies the package name and timeout, because the status event carries no
                // package name.
                var module = msg.ComponentModule;
                // The status passes through two conversions: installation status to client status,
                // then client status to the peer-to-peer status. For example, UPDATE_METADATA
                // becomes INSTALLING and then INSTALLING, while BUSY becomes FINISHED_ERROR both
                // times.
                _mediator.Tell(new Publish(PackageInstallationStatusChanged.TOPIC, new PackageInstallationStatusChanged(msg.RequesterId,
                    msg.CorrelationId, module.ComponentName, module.ComponentVersion, install.PackageName, ConvertToInstallationOperationStatus(response.Status),
                    msg.Status.Description, module.ComponentName, module.ComponentVersion, install.PackageName, 0, install.Timeout)));
            }
        });
    }

    /// <summary>
    /// The client status in the peer-to-peer manager's generation, where each has the same name.
    /// </summary>
    private static InstallationOperationStatus ConvertToInstallationOperationStatus(ClientOperationStatus status) => status.Name switch
    {
        nameof(STARTED) => InstallationOperationStatus.STARTED,
        nameof(INSTALLING) => InstallationOperationStatus.INSTALLING,
        nameof(FINISHED_SUCCESS) => InstallationOperationStatus.FINISHED_SUCCESS,
        nameof(FINISHED_ERROR) => InstallationOperationStatus.FINISHED_ERROR,
        nameof(FINISHED_ERROR_METADATA) => InstallationOperationStatus.FINISHED_ERROR_METADATA,
        nameof(FINISHED_ERROR_ALREADYUPDATED) => InstallationOperationStatus.FINISHED_ERROR_ALREADYUPDATED,
        _ => InstallationOperationStatus.UNKNOWN
    };

    /// <summary>
    /// Copies only name, version and owner into a new PackageRepresentation for the outgoing
    /// package list.
    /// </summary>
    private IPackageRepresentation ConvertToPackageRepresentation(IComponentDetails componentDetails)
    {
        return new PackageRepresentation(componentDetails.Name, componentDetails.Version, componentDetails.Owner);
    }
    
    /// <summary>
    /// Matches on the status's Name string, so START is compared as a literal and every other case
    /// through nameof. Any name not listed falls to UNKNOWN. Download and extraction failures map
    /// to FINISHED_ERROR, while file, extraction-content, missing-metadata, sync and unknown
    /// metadata failures map to FINISHED_ERROR_METADATA. For example,
    /// UPDATE_METADATA_ERROR_DOWNLOAD_TIMEOUT yields FINISHED_ERROR, but UPDATE_METADATA_ERROR_SYNC
    /// yields FINISHED_ERROR_METADATA.
    /// </summary>
    private ClientOperationStatus ConvertToClientOperationStatus(InstallationStatus installation)
    {
        // BUSY, COMMAND_ERROR and OPERATION_NOT_ALLOWED all count as FINISHED_ERROR.
        // UPDATE_METADATA counts as INSTALLING, so a metadata update still in progress appears to
        // clients as installing.
        return installation.Name switch
        { 
            "START" => STARTED, 
            nameof(InstallationStatus.UPDATE_METADATA) => INSTALLING, 
            nameof(InstallationStatus.INSTALLING) => INSTALLING, 
            nameof(InstallationStatus.FINISHED_SUCCESS) => FINISHED_SUCCESS, 
            nameof(InstallationStatus.BUSY) => FINISHED_ERROR, 
            nameof(InstallationStatus.COMMAND_ERROR) => FINISHED_ERROR, 
            nameof(InstallationStatus.OPERATION_NOT_ALLOWED) => FINISHED_ERROR, 
            nameof(InstallationStatus.UPDATE_METADATA_ERROR_FILE) => FINISHED_ERROR_METADATA, 
            nameof(InstallationStatus.UPDATE_METADATA_ERROR_DOWNLOAD_UNKNOWN) => FINISHED_ERROR, 
            nameof(InstallationStatus.UPDATE_METADATA_ERROR_DOWNLOAD_CONNECTION) => FINISHED_ERROR, 
            nameof(InstallationStatus.UPDATE_METADATA_ERROR_DOWNLOAD_TIMEOUT) => FINISHED_ERROR, 
            nameof(InstallationStatus.UPDATE_METADATA_ERROR_EXTRACTION) => FINISHED_ERROR, 
            nameof(InstallationStatus.UPDATE_METADATA_ERROR_EXTRACTION_CONTENT) => FINISHED_ERROR_METADATA, 
            nameof(InstallationStatus.UPDATE_METADATA_ERROR_EXTRACTION_MISSING_METADATA) => FINISHED_ERROR_METADATA, 
            nameof(InstallationStatus.UPDATE_METADATA_ERROR_SYNC) => FINISHED_ERROR_METADATA, 
            nameof(InstallationStatus.UPDATE_METADATA_ERROR_UNKNOWN) => FINISHED_ERROR_METADATA, 
            nameof(InstallationStatus.ALREADY_UPDATED) => FINISHED_ERROR_ALREADYUPDATED, 
            nameof(InstallationStatus.INSTALLATION_ERROR_METADATA_FILE) => FINISHED_ERROR_METADATA, 
            nameof(InstallationStatus.INSTALLATION_ERROR) => FINISHED_ERROR, 
            _ => UNKNOWN
        };
    }
}
