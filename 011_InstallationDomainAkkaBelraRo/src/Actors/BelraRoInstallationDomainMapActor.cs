/*
 * Forwards installation-domain messages between distributed pub/sub topics and converts each one
 * into the BelraRo form. PreStart subscribes to three topics and PostStop unsubscribes from the
 * same list. A MapPackagesInstalled request is republished as a CollectComponentsInstalled
 * command, and the resulting ComponentsInstalledCollected is turned into a MappedPackagesInstalled
 * reply. Status changes become OperationStatusChanged events built from two parallel status
 * mappings. Nothing is kept between messages, and every published topic is named after the
 * outgoing message type.
 */
using System.Collections.Generic;
using System.Linq;
using Akka.Actor;
using Akka.Cluster.Tools.PublishSubscribe;
using Akka.Logger.Serilog;
using Ixdalin.BelraRo.Akka;
using Ixdalin.BelraRo.Akka.DTO;
using Ixdalin.BelraRo.Akka.DTO.Interface;
using Ixdalin.BelraRo.Akka.Messages.Commands;
using Ixdalin.BelraRo.Akka.Messages.Events;
using Ixdalin.Foundation.Akka.LogHandler;
using Ixdalin.Foundation.Collections.Generic;
using InstallationDomain.Akka.DTO.Interface;
using InstallationDomain.Akka.Messages.Events;
using InstallationDomain.Akka.Messages.Queries;

namespace InstallationDomain.Akka.BelraRo.Actors;

/// <summary>
/// Bridges the local installation component and the BelraRo cloud over distributed pub/sub. It
/// takes requests and events from topics and publishes converted messages, so it never replies to a
/// sender directly.
/// </summary>
public class BelraRoInstallationDomainMapActor : ReceiveActor
{
    /// <summary>
    /// Also used as the log source name in the constructor.
    /// </summary>
    public const string Name = nameof(BelraRoInstallationDomainMapActor);
    private readonly ILogging _log;
    private readonly IActorRef _mediator;
    /// <summary>
    /// Topic names come from message type names, so a renamed message type silently changes the
    /// topic it is received on. PreStart and PostStop walk this same list, which keeps
    /// subscriptions and unsubscriptions paired.
    /// </summary>
    private readonly IEnumerable<string> _topicsSubscribe = new List<string>()
    {
        nameof(MapPackagesInstalled),
        nameof(ComponentsInstalledCollected),
        nameof(InstallationStatusChanged)
    };

    public BelraRoInstallationDomainMapActor()
    {
        _log = new Logging(Name, Context.GetLogger<SerilogLoggingAdapter>());
        // The cluster-wide mediator for this actor system; every subscription and every outgoing
        // message goes through it rather than to a specific actor.
        _mediator = DistributedPubSub.Get(Context.System).Mediator;

        // Installs the Ready handlers; a message type not registered there falls through to
        // Unhandled.
        Become(Ready);
    }

    public static Props CreateProps()
    {
        return Props.Create<BelraRoInstallationDomainMapActor>();
    }

    /// <summary>
    /// base.Unhandled is not called, so an unmatched message only produces a debug log entry with
    /// its type name.
    /// </summary>
    protected override void Unhandled(object message)
    {
        _log.Debug(message.GetType().Name, "Message Unhandle");
    }

    protected override void PreStart()
    {
        _log.Debug("Started.");
        // The Subscribe is told from inside the actor, so Self is the sender and the mediator's
        // acknowledgements come back here; Ready has no handler for them, so they reach Unhandled.
        _topicsSubscribe.ForEach(topic => _mediator.Tell(new Subscribe(topic, Self)));

        base.PreStart();
    }

    protected override void PostStop()
    {
        _log.Debug("Stopped.");
        // Removes this actor from each topic so the mediator stops routing to it once it has
        // stopped.
        _topicsSubscribe.ForEach(topic => _mediator.Tell(new Unsubscribe(topic, Self)));

        base.PostStop();
    }

    private void Ready()
    {
        Receive<MapPackagesInstalled>(msg =>
        {
            _log.Info(nameof(MapPackagesInstalled), $"RequestorId: {msg.RequestorId}");
            // Only the requestor id is carried forward. Whichever component subscribes to
            // CollectComponentsInstalled is expected to answer on the ComponentsInstalledCollected
            // topic, which brings the reply back to the next handler.
            var command = new CollectComponentsInstalled(msg.RequestorId);
            _mediator.Tell(new Publish(nameof(CollectComponentsInstalled), command));
        });

        Receive<ComponentsInstalledCollected>(msg =>
        {
            _log.Info(nameof(ComponentsInstalledCollected), $"RequestorId: {msg.RequestorId} - Components: {Enumerable.Count(msg.Components)}");

            // A new dictionary is built per message. Keys are copied unchanged from the incoming
            // components, and an empty component set still produces and publishes an empty map.
            IDictionary<string, IPackageDetails> mappedPackages = new Dictionary<string, IPackageDetails>();
            msg.Components.ForEach(component =>
            {
                _log.Debug($"Name:{component.Value.Name} - Version:{component.Value.Version} - Owner:{component.Value.Owner} - Type:{component.Value.Type}");
                // Add throws if the same key appears twice, which fails this message before
                // anything is published.
                mappedPackages.Add(component.Key, ConvertToPackageDetails(component.Value));
            });
            // Keeping the requestor id lets the original requester match this reply to its
            // MapPackagesInstalled request; for example, two collected components give a reply
            // with two entries under the same keys.
            var responseToRequestor = new MappedPackagesInstalled(msg.RequestorId, mappedPackages);
            _mediator.Tell(new Publish(nameof(MappedPackagesInstalled), responseToRequestor));
        });

        Receive<InstallationStatusChanged>(msg =>
        {
            _log.Info(nameof(InstallationStatusChanged), $"RequestorId: {msg.RequesterId} - CorrelationId: {msg.CorrelationId} - Status: {msg.Status.Name}");
            // The same status is converted twice: once to the coarse operation status and once to
            // the detailed code. The description is passed through unchanged, and component name
            // and version come from ComponentModule.
            var event2Requestor = new OperationStatusChanged(
                msg.CorrelationId,
                ConvertToBelraRoOperationStatus(msg.Status),
                msg.Status.Description,
                ConvertToBelraRoStatusCode(msg.Status),
                msg.ComponentModule.ComponentName,
                msg.ComponentModule.ComponentVersion
            );
            _mediator.Tell(new Publish(nameof(OperationStatusChanged), event2Requestor));
        });
    }

    private IPackageDetails ConvertToPackageDetails(IComponentDetails component)
    {
        // Copies the four fields one to one, in the same order they are read: Name, Version,
        // Owner, Type.
        return new PackageDetails(component.Name, component.Version, component.Owner, component.Type);
    }

    private BelraRoperationStatus ConvertToBelraRoOperationStatus(InstallationStatus installation)
    {
        // Matches on the status's Name text against member names. Busy, not-allowed, command and
        // all nine UPDATE_METADATA_ERROR statuses collapse to FINISHED_REJECTED, while the two
        // INSTALLATION_ERROR statuses become FINISHED_ERROR. UPDATE_METADATA is reported as
        // DOWNLOADING. An unlisted name yields UNKNOWN instead of throwing.
        return installation.Name switch
        {
            nameof(InstallationStatus.START) => BelraRoperationStatus.STARTED,
            nameof(InstallationStatus.UPDATE_METADATA) => BelraRoperationStatus.DOWNLOADING,
            nameof(InstallationStatus.INSTALLING) => BelraRoperationStatus.INSTALLING,
            nameof(InstallationStatus.FINISHED_SUCCESS) => BelraRoperationStatus.FINISHED_SUCCESS,
            nameof(InstallationStatus.BUSY) => BelraRoperationStatus.FINISHED_REJECTED,
            nameof(InstallationStatus.COMMAND_ERROR) => BelraRoperationStatus.FINISHED_REJECTED,
            nameof(InstallationStatus.OPERATION_NOT_ALLOWED) => BelraRoperationStatus.FINISHED_REJECTED,
            nameof(InstallationStatus.UPDATE_METADATA_ERROR_FILE) => BelraRoperationStatus.FINISHED_REJECTED,
            nameof(InstallationStatus.UPDATE_METADATA_ERROR_DOWNLOAD_UNKNOWN) => BelraRoperationStatus.FINISHED_REJECTED,
            nameof(InstallationStatus.UPDATE_METADATA_ERROR_DOWNLOAD_CONNECTION) => BelraRoperationStatus.FINISHED_REJECTED,
            nameof(InstallationStatus.UPDATE_METADATA_ERROR_DOWNLOAD_TIMEOUT) => BelraRoperationStatus.FINISHED_REJECTED,
            nameof(InstallationStatus.UPDATE_METADATA_ERROR_EXTRACTION) => BelraRoperationStatus.FINISHED_REJECTED,
            nameof(InstallationStatus.UPDATE_METADATA_ERROR_EXTRACTION_CONTENT) => BelraRoperationStatus.FINISHED_REJECTED,
            nameof(InstallationStatus.UPDATE_METADATA_ERROR_EXTRACTION_MISSING_METADATA) => BelraRoperationStatus.FINISHED_REJECTED,
            nameof(InstallationStatus.UPDATE_METADATA_ERROR_SYNC) => BelraRoperationStatus.FINISHED_REJECTED,
            nameof(InstallationStatus.UPDATE_METADATA_ERROR_UNKNOWN) => BelraRoperationStatus.FINISHED_REJECTED,
            nameof(InstallationStatus.ALREADY_UPDATED) => BelraRoperationStatus.FINISHED_WARNING,
            nameof(InstallationStatus.INSTALLATION_ERROR_METADATA_FILE) => BelraRoperationStatus.FINISHED_ERROR,
            nameof(InstallationStatus.INSTALLATION_ERROR) => BelraRoperationStatus.FINISHED_ERROR,
            _ => BelraRoperationStatus.UNKNOWN
        };
    }

    /// <summary>
    /// This keeps the one-to-one detail that the operation status loses. Any status added here must
    /// also be added to ConvertToBelraRoOperationStatus. ALREADY_UPDATED is the one non-success
    /// outcome given an S_ code, paired with FINISHED_WARNING.
    /// </summary>
    private BelraRoStatusCode ConvertToBelraRoStatusCode(InstallationStatus installation)
    {
        // Unlisted names yield E_UNKNOWN. For example, UPDATE_METADATA_ERROR_SYNC is sent as
        // FINISHED_REJECTED together with E_UPDATE_METADATA_ERROR_SYNC, so the receiver can still
        // tell the failure apart. ALREADY_UPDATED is the one status whose code name differs from
        // its own.
        return installation.Name switch
        {
            nameof(InstallationStatus.START) => BelraRoStatusCode.S_START,
            nameof(InstallationStatus.UPDATE_METADATA) => BelraRoStatusCode.S_UPDATE_METADATA,
            nameof(InstallationStatus.INSTALLING) => BelraRoStatusCode.S_INSTALLING,
            nameof(InstallationStatus.FINISHED_SUCCESS) => BelraRoStatusCode.S_FINISHED_SUCCESS,
            nameof(InstallationStatus.BUSY) => BelraRoStatusCode.E_BUSY,
            nameof(InstallationStatus.COMMAND_ERROR) => BelraRoStatusCode.E_COMMAND_ERROR,
            nameof(InstallationStatus.OPERATION_NOT_ALLOWED) => BelraRoStatusCode.E_OPERATION_NOT_ALLOWED,
            nameof(InstallationStatus.UPDATE_METADATA_ERROR_FILE) => BelraRoStatusCode.E_UPDATE_METADATA_ERROR_FILE,
            nameof(InstallationStatus.UPDATE_METADATA_ERROR_DOWNLOAD_UNKNOWN) => BelraRoStatusCode.E_UPDATE_METADATA_ERROR_DOWNLOAD_UNKNOWN,
            nameof(InstallationStatus.UPDATE_METADATA_ERROR_DOWNLOAD_CONNECTION) => BelraRoStatusCode.E_UPDATE_METADATA_ERROR_DOWNLOAD_CONNECTION,
            nameof(InstallationStatus.UPDATE_METADATA_ERROR_DOWNLOAD_TIMEOUT) => BelraRoStatusCode.E_UPDATE_METADATA_ERROR_DOWNLOAD_TIMEOUT,
            nameof(InstallationStatus.UPDATE_METADATA_ERROR_EXTRACTION) => BelraRoStatusCode.E_UPDATE_METADATA_ERROR_EXTRACTION,
            nameof(InstallationStatus.UPDATE_METADATA_ERROR_EXTRACTION_CONTENT) => BelraRoStatusCode.E_UPDATE_METADATA_ERROR_EXTRACTION_CONTENT,
            nameof(InstallationStatus.UPDATE_METADATA_ERROR_EXTRACTION_MISSING_METADATA) => BelraRoStatusCode.E_UPDATE_METADATA_ERROR_EXTRACTION_MISSING_METADATA,
            nameof(InstallationStatus.UPDATE_METADATA_ERROR_SYNC) => BelraRoStatusCode.E_UPDATE_METADATA_ERROR_SYNC,
            nameof(InstallationStatus.UPDATE_METADATA_ERROR_UNKNOWN) => BelraRoStatusCode.E_UPDATE_METADATA_ERROR_UNKNOWN,
            nameof(InstallationStatus.ALREADY_UPDATED) => BelraRoStatusCode.S_ALREADY_UP_TO_DATE,
            nameof(InstallationStatus.INSTALLATION_ERROR_METADATA_FILE) => BelraRoStatusCode.E_INSTALLATION_ERROR_METADATA_FILE,
            nameof(InstallationStatus.INSTALLATION_ERROR) => BelraRoStatusCode.E_INSTALLATION_ERROR,
            _ => BelraRoStatusCode.E_UNKNOWN
        };
    }
}
