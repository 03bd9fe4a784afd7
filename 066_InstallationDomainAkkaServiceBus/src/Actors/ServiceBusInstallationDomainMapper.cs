/*
 * Bridges two families of pub-sub topics through the Akka cluster's distributed pub-sub mediator.
 * It listens for service-bus requests and installation-domain events, turns each into the matching
 * message for the other side, and republishes it on that side's topic. Package-collection and
 * install requests become installation-domain commands. Collected-component results and status
 * changes come back as service-bus events. Each outgoing message keeps the incoming CorrelationId,
 * so a requester can pair replies with its request. Topics are subscribed in PreStart and
 * unsubscribed in PostStop, using the two arrays filled by the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Akka.Actor;
using Akka.Cluster.Tools.PublishSubscribe;
using Akka.Event;
using static Akka.Util.Internal.Extensions;
using InstallationDomain.Akka.Extensions;
using InstallationDomain.Akka.Features.Installation;
using InstallationDomain.Akka.Features.Installation.Messages.Commands;
using InstallationDomain.Akka.Features.Installation.Messages.Events;
using InstallationDomain.Akka.Features.SoftwareComponents.Messages.Commands;
using InstallationDomain.Akka.Features.SoftwareComponents.Messages.Events;
using ServiceBus.Akka;
using ServiceBus.Akka.Extensions;
using ServiceBus.Akka.Features.Subscription.DTO;
using ServiceBus.Akka.Features.Subscription.Messages.Commands;
using ServiceBus.Akka.Features.Subscription.Messages.Events;



namespace InstallationDomain.Akka.ServiceBus.Actors;

public sealed class ServiceBusInstallationDomainMapper : ReceiveActor
{
    /// <summary>
    /// Passed as the actor label to every ReceiveMessageInfo log call below.
    /// </summary>
    public const string Name = "ServiceBusInstallationDomainMapper";

    private readonly ILoggingAdapter _log;
    private readonly IActorRef _mediator;
    /// <summary>
    /// Inbound service-bus request topics; PreStart and PostStop walk the same array, so adding a
    /// topic here both subscribes and unsubscribes it.
    /// </summary>
    private readonly string[] _topicsSubscribeServiceBus;
    /// <summary>
    /// Inbound installation-domain reply topics, handled the same way as the service-bus array.
    /// </summary>
    private readonly string[] _topicsSubscribeInstallationDomain;
    
    
    public ServiceBusInstallationDomainMapper()
    {
        // The arrays are set in the constructor because PreStart, which runs after construction,
        // reads them to subscribe.
        _topicsSubscribeServiceBus = new[]
        {
            CollectPackagesInstalled.TOPIC,
            SelreDorInstallCommand.TOPIC
        };
        _topicsSubscribeInstallationDomain = new[]
        {
            CollectedComponentsInstalled.TOPIC,
            InstallationStatusChanged.TOPIC
        };

        _log = Context.GetLogger();
        // Every Subscribe, Unsubscribe and Publish in this actor goes through this single mediator
        // reference.
        _mediator = DistributedPubSub.Get(Context.System).Mediator;

        Receive<CollectPackagesInstalled>(msg =>
         {
             _log.ReceiveMessageInfo(Name,msg,Sender);
             // Only the correlation id is forwarded; the installation domain answers on
             // CollectedComponentsInstalled.TOPIC, which this actor also subscribes to.
             var request = new CollectComponentsInstalled(msg.CorrelationId);
             _mediator.Tell(new Publish(CollectComponentsInstalled.TOPIC, request));
         });
        
        // ReceiveActor tries handlers in registration order, so this error-filtered handler must
        // stay above the unconditional one at 67; otherwise error outcomes would reach code that
        // reads Outcome.Ok.
        Receive<CollectedComponentsInstalled>(msg => msg.Outcome.IsError,
            msg =>
            {
               _log.ReceiveMessageInfo(Name,msg,Sender); 
               // On error the requester still gets a CollectedPackagesInstalled reply, but with an
               // empty package list rather than an error.
               var packageResult = new CollectedPackagesInstalled(msg.CorrelationId, Array.Empty<KeyValuePair<string, PackageSummary>>());
                _mediator.Tell(new Publish( CollectedPackagesInstalled.TOPIC, packageResult));
            });
        
        
        Receive<CollectedComponentsInstalled>(msg =>
        {
            _log.ReceiveMessageInfo(Name,msg,Sender);
            // Writes one debug line per component; it does not change the payload.
            msg.Outcome.Ok.ForEach(component =>
            {
                _log.Debug($"Component Name: {component.Value.Name} - Component Version: {component.Value.Version} - Component Owner: {component.Value.Owner}");
            });
            
            // Keeps each component's key and copies name, version and owner into a PackageSummary;
            // a repeated key in Outcome.Ok would make ToDictionary throw.
            var packageSummary =   msg.Outcome.Ok.ToDictionary(kvp => kvp.Key, kvp => new PackageSummary(kvp.Value.Name,kvp.Value.Version,kvp.Value.Owner));
            
            var packageResult = new CollectedPackagesInstalled(msg.CorrelationId,packageSummary);
            
            _mediator.Tell(new Publish( CollectedPackagesInstalled.TOPIC, packageResult));
        });
      

        Receive<SelreDorInstallCommand>(msg =>
        {
            _log.ReceiveMessageInfo(Name,msg,Sender);
            // The command type is always INSTALL_SUBCOMPONENT; every other field is copied as is
            // from the service-bus request.
            var request = new SelreDorCommand(msg.CorrelationId, msg.InstallationCorrelationId
                                            , SelreDorCommandType.INSTALL_SUBCOMPONENT, msg.PackageName
                                            , msg.PackageVersion, msg.MetadataURL
                                            , msg.Timeout, msg.MetadataFileSHA256, msg.BinariesURL);
            _mediator.Tell(new Publish(SelreDorCommand.TOPIC, request));
        });

        Receive<InstallationStatusChanged>(msg =>
        {
            _log.ReceiveMessageInfo(Name,msg,Sender);
            // Download details are built only in the DOWNLOADING_BINARIES state and are null in
            // every other state. In that state the sub-component's ComponentSizeInMB must be
            // present, or this line throws.
            DownloadDetails? downloadDetails = msg.Status.Equals(InstallationStatus.DOWNLOADING_BINARIES)  ? 
                new DownloadDetails(msg.SubComponentModule.ComponentSizeInMB!.Value,msg.DownloadProgress.SubComponent,msg.DownloadProgress.Global) : 
                null;
            // Carries both the mapped operation status and the raw status description, so
            // subscribers keep the detailed text even when several statuses collapse into one
            // operation status.
            var packageResult = new PackageInstallationStatusChanged(msg.CorrelationId
                                                                    ,msg.OperationCorrelationId
                                                                    ,msg.MainComponentModule.ComponentName
                                                                    ,msg.MainComponentModule.ComponentVersion
                                                                    ,msg.MainComponentModule.ComponentDisplayName
                                                                    ,ConvertToInstallationOperationStatus(msg.Status)
                                                                    ,msg.Status.Description
                                                                    ,msg.SubComponentModule.ComponentName
                                                                    ,msg.SubComponentModule.ComponentVersion
                                                                    ,msg.SubComponentModule.ComponentDisplayName
                                                                    ,msg.Progress
                                                                    ,msg.Timeout
                                                                    ,downloadDetails);
            _mediator.Tell(new Publish(PackageInstallationStatusChanged.TOPIC, packageResult));
        });
    }
    

    /// <summary>
    /// The actor has a parameterless constructor, so Props needs no arguments.
    /// </summary>
    public static Props CreateProps()
    {
        return Props.Create<ServiceBusInstallationDomainMapper>();
    }

    /// <summary>
    /// Subscribes Self to all four topics before any message is processed; the mediator's
    /// subscription acknowledgements have no handler in this actor.
    /// </summary>
    protected  override void PreStart()
    {
        _topicsSubscribeServiceBus.ForEach(topic =>
        {
            _mediator.Tell(new Subscribe(topic, Self));
        });
        _topicsSubscribeInstallationDomain.ForEach(topic =>
        {
            _mediator.Tell(new Subscribe(topic, Self));
        });
        
        base.PreStart();
    }
    
    /// <summary>
    /// Removes the same four subscriptions so the mediator stops routing to the stopped actor.
    /// </summary>
    protected  override void PostStop()
    {
        _topicsSubscribeServiceBus.ForEach(topic =>
        {
            _mediator.Tell(new Unsubscribe(topic, Self));
        });
        _topicsSubscribeInstallationDomain.ForEach(topic =>
        {
            _mediator.Tell(new Unsubscribe(topic, Self));
        });
        
        base.PostStop();
    }
    /// <summary>
    /// Matches on InstallationStatus.Name against nameof of each member, so it relies on Name
    /// equaling the member's identifier. For example, BUSY gives FINISHED_ERROR, while
    /// UPDATE_METADATA_ERROR_TIMEOUT gives FINISHED_ERROR_TIMEOUT_METADATA rather than the
    /// FINISHED_ERROR_METADATA used by the other metadata errors. Any name not listed falls to
    /// UNKNOWN.
    /// </summary>
    private InstallationOperationStatus ConvertToInstallationOperationStatus(InstallationStatus installation) => installation.Name switch
    {
        nameof(InstallationStatus.START) => InstallationOperationStatus.STARTED,
        nameof(InstallationStatus.PROCESS_METADATA) => InstallationOperationStatus.PREPARING,
        nameof(InstallationStatus.DOWNLOADING_BINARIES) => InstallationOperationStatus.DOWNLOADING,
        nameof(InstallationStatus.INSTALLING) => InstallationOperationStatus.INSTALLING,
        nameof(InstallationStatus.FINISHED_SUCCESS) => InstallationOperationStatus.FINISHED_SUCCESS,
        nameof(InstallationStatus.BUSY) => InstallationOperationStatus.FINISHED_ERROR,
        nameof(InstallationStatus.COMMAND_ERROR) => InstallationOperationStatus.FINISHED_ERROR,
        nameof(InstallationStatus.OPERATION_NOT_ALLOWED) => InstallationOperationStatus.FINISHED_ERROR,
        nameof(InstallationStatus.UPDATE_METADATA_ERROR_FILE) => InstallationOperationStatus.FINISHED_ERROR_METADATA,
        nameof(InstallationStatus.UPDATE_METADATA_ERROR_DOWNLOAD_UNKNOWN) => InstallationOperationStatus.FINISHED_ERROR_METADATA,
        nameof(InstallationStatus.UPDATE_METADATA_ERROR_DOWNLOAD_CONNECTION) => InstallationOperationStatus.FINISHED_ERROR_METADATA,
        nameof(InstallationStatus.UPDATE_METADATA_ERROR_DOWNLOAD_TIMEOUT) => InstallationOperationStatus.FINISHED_ERROR_METADATA,
        nameof(InstallationStatus.UPDATE_METADATA_ERROR_EXTRACTION) => InstallationOperationStatus.FINISHED_ERROR_METADATA,
        nameof(InstallationStatus.UPDATE_METADATA_ERROR_EXTRACTION_CONTENT) => InstallationOperationStatus.FINISHED_ERROR_METADATA,
        nameof(InstallationStatus.UPDATE_METADATA_ERROR_EXTRACTION_MISSING_METADATA) => InstallationOperationStatus.FINISHED_ERROR_METADATA,
        nameof(InstallationStatus.UPDATE_METADATA_ERROR_SYNC) => InstallationOperationStatus.FINISHED_ERROR_METADATA,
        nameof(InstallationStatus.UPDATE_METADATA_ERROR_UNKNOWN) => InstallationOperationStatus.FINISHED_ERROR_METADATA,
        nameof(InstallationStatus.UPDATE_METADATA_ERROR_TIMEOUT) => InstallationOperationStatus.FINISHED_ERROR_TIMEOUT_METADATA,
        nameof(InstallationStatus.ALREADY_UPDATED) => InstallationOperationStatus.FINISHED_ERROR_ALREADYUPDATED,
        nameof(InstallationStatus.INSTALLATION_ERROR_METADATA_FILE) => InstallationOperationStatus.FINISHED_ERROR_METADATA,
        nameof(InstallationStatus.INSTALLATION_ERROR) => InstallationOperationStatus.FINISHED_ERROR,
        nameof(InstallationStatus.BINARIES_DOWNLOAD_ERROR) => InstallationOperationStatus.FINISHED_ERROR_DOWNLOADING,
        _ => InstallationOperationStatus.UNKNOWN
    };
}
