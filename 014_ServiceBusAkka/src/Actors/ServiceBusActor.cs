/*
 * Relays requests from local senders to cluster pub-sub topics and routes the matching results
 * back to whoever asked. Each request stores its sender under the request's requester id, in a map
 * that is persisted after every change. The matching result event looks that id up, replies, and
 * drops the entry. Install requests work differently: every status update is forwarded, and the
 * entry is kept until a finished status arrives. Topic subscriptions are opened in PreStart and
 * closed in PostStop, and each command is published under a topic equal to its simple type name.
 */
using Akka.Actor;
using Akka.Cluster.Tools.PublishSubscribe;
using Akka.Logger.Serilog;
using Ixdalin.Foundation;
using Ixdalin.Foundation.Akka.LogHandler;
using Ixdalin.Foundation.Collections.Generic;
using Ixdalin.SelreDor.SDK;
using Ixdalin.SelreDor.SDK.DTOs;
using Ixdalin.SelreDor.SDK.Messages.Commands;
using Ixdalin.SelreDor.SDK.Messages.Events;
using ServiceBus.Akka.DTO.Interface;
using ServiceBus.Akka.Messages.Commands;
using ServiceBus.Akka.Messages.Events;
using ServiceBus.Akka.Services;
using MapPackagesInstalledEvent = Ixdalin.SelreDor.SDK.Messages.Events.MappedPackagesInstalled;
using CollectedPackagesInstalledEvent = ServiceBus.Akka.Messages.Events.CollectedPackagesInstalled;
using MapSystemHardwareEvent = Ixdalin.SelreDor.SDK.Messages.Events.MappedSystemHardwareDetails;
using CollectedSystemHardwareInfoEvent = ServiceBus.Akka.Messages.Events.CollectedSystemHardwareInfo;
using SystemHardwareSummary = ServiceBus.Akka.DTO.SystemHardwareSummary;

using PackageRepresentation = ServiceBus.Akka.DTO.PackageRepresentation;

namespace ServiceBus.Akka.Actors
{
    public class ServiceBusActor : ReceiveActor
    {
        /// <summary>
        /// Also used as the logger name in the constructor.
        /// </summary>
        public const string Name = nameof(ServiceBusActor);

        private readonly ILogging _log;
        private readonly IActorRef _mediator;
        /// <summary>
        /// Topics this actor listens on for results and operation-mode messages. They differ from
        /// the command topics it publishes to, so the actor does not receive its own published
        /// commands.
        /// </summary>
        private readonly IEnumerable<string> _topicsSubscribe = new List<string> { nameof(CollectedPackagesInstalledEvent), nameof(RequestedInstallPackageStatus), nameof(CollectedSystemHardwareInfoEvent), nameof(CollectOperationMode), nameof(PersistOperationMode), nameof(SystemOperationModeCollected), nameof(SystemOperationModePersisted) };
        /// <summary>
        /// Maps each requester id to its reply target, that target's path as text, and the package
        /// being installed. The package is set only by InstallPackage and is null for every other
        /// request.
        /// </summary>
        private IDictionary<Guid, (ICanTell, string, IPackageRepresentation?)> _requesters;
        private readonly IRequestersPersistance _requestersPersistance;
        #region Lifecycle

        public ServiceBusActor(IRequestersPersistance requestersPersistance)
        {
            _requestersPersistance = requestersPersistance.ThrowIfNull(nameof(requestersPersistance));

            // The logger is built before the requesters are loaded, although the two steps do not
            // depend on each other.
            _log = new Logging(Name, Context.GetLogger<SerilogLoggingAdapter>());
            _mediator = DistributedPubSub.Get(Context.System).Mediator;
            // Loaded once at construction, so results for entries that the persistence returns can
            // still be routed.
            _requesters = _requestersPersistance.GetRequestersPersisted(Context);
            // Installs the handlers in Ready as this actor's only behaviour.
            Become(Ready);
        }

        #endregion

        #region Static Methods

        /// <summary>
        /// Props.Create passes requestersPersistance to the constructor, so the actor needs no
        /// other dependencies.
        /// </summary>
        public static Props CreateProps(IRequestersPersistance requestersPersistance) => Props.Create<ServiceBusActor>(requestersPersistance);

        #endregion

        #region Actor Overrides

        protected override void PreStart()
        {
            _log.Debug("started.");
            // Subscribes Self to each listed topic through the cluster mediator.
            _topicsSubscribe.ForEach(topic => _mediator.Tell(new Subscribe(topic, Self)));
        }

        protected override void PostStop()
        {
            _log.Debug("stopped.");
            _topicsSubscribe.ForEach(topic => _mediator.Tell(new Unsubscribe(topic, Self)));
        }
        #endregion

        #region Operational Behaviour

        private void Ready()
        {
            Receive<MapPackagesInstalled>((msg) =>
            {
                _log.Info(nameof(MapPackagesInstalled), $"RequesterId: {msg.RequesterId} - OperationTimeout: {msg.Timeout}");

                // IDictionary.Add rejects an id that is already tracked. A requester id must
                // therefore not be reused while its earlier request is still pending, or the
                // handler throws before publishing.
                SaveRequester(msg.RequesterId, Sender);
                var command = new ServiceBus.Akka.Messages.Commands.CollectPackagesInstalled(msg.RequesterId);
                _mediator.Tell(new Publish(nameof(CollectPackagesInstalled), command));
            });

            Receive<CollectedPackagesInstalledEvent>((msg) =>
            {
                _log.Info(nameof(CollectedPackagesInstalledEvent), $"RequesterID: {msg.RequestorId}");

                var packages = new List<PackageDetails>();
                // Only the Value of each entry is used. The output order follows the enumeration
                // order of msg.Packages.
                msg.Packages.ForEach((pack) =>
                {
                    _log.Info($"Package Name: {pack.Value.Name} - Package Version: {pack.Value.Version} - Package Owner: {pack.Value.Owner}");
                    packages.Add(ConvertToPackageDetails(pack.Value));
                });

                // The result is always Ok, even when the list is empty; this path never reports an
                // error to the requester.
                var response = new MapPackagesInstalledEvent(msg.RequestorId, Result.Ok<IReadOnlyCollection<PackageDetails>>(packages));
                TellRequester(msg.RequestorId, response);
            });

            Receive<InstallPackage>((msg) =>
            {
                _log.Info(nameof(InstallPackage), $"RequesterId: {msg.RequesterId} - CorrelationId: {msg.CorrelationId} - Package Name: {msg.Package.Name} - Package Version: {msg.Package.Version} - Timeout: {msg.Timeout} - MetadataURL: {msg.MetadataURL} ");

                var packageRepresentation = new PackageRepresentation(msg.Package.Name, msg.Package.Version);
                var command = new RequestInstallPackage(msg.CorrelationId, msg.RequesterId, packageRepresentation, msg.Timeout, msg.MetadataURL);
                // Registered before publishing, so a duplicate id throws and the command never
                // goes out.
                SaveRequester(msg.RequesterId, Sender, packageRepresentation);
                _mediator.Tell(new Publish(nameof(RequestInstallPackage), command));
                _log.Info("====================================================================================================================================================== OPERATION START ");

            });

            Receive<RequestedInstallPackageStatus>((msg) =>
            {
                _log.Info(nameof(RequestedInstallPackageStatus), $"RequesterId: {msg.RequesterId} - CorrelationId: {msg.CorrelationId} - Status: {msg.Status} - SenderMessage: {msg.SenderMessage}");
                // A status for an id that is not tracked is logged and then ignored.
                if (_requesters.TryGetValue(msg.RequesterId, out var requester))
                {
                    var status = ConvertToSDKInstallationStatus(msg.Status);
                    // Item3 is non-null only for entries saved by InstallPackage, so this assumes
                    // the status belongs to an install request. The progress value is always sent
                    // as 0.
                    var response = new PackageInstallationUpdated(msg.RequesterId, msg.CorrelationId, ConvertToPackageOperation(requester.Item3!), status, 0, msg.SenderMessage);
                    requester.Item1.Tell(response, Self);

                    // Only the finished outcomes (FINISH_SUCCESS and the errors after it in the enum) remove
                    // the entry. Unknown status names also map to Error, so they end tracking too. Other
                    // statuses keep it.
                    if (status >= InstallationStatus.FINISH_SUCCESS)
                    {
                        _requesters.Remove(msg.RequesterId);
                        _requestersPersistance.PersistRequesters(_requesters);
                    }
                }
            });

            Receive<MapSystemHardwareDetails>((msg) =>
            {
                _log.Info(nameof(MapSystemHardwareDetails), $"RequesterId: {msg.RequesterId} - OperationTimeout: {msg.Timeout}");

                SaveRequester(msg.RequesterId, Sender);
                var command = new ServiceBus.Akka.Messages.Commands.CollectSystemHardwareInfo(msg.RequesterId);
                _mediator.Tell(new Publish(nameof(CollectSystemHardwareInfo), command));
            });

            Receive<CollectedSystemHardwareInfoEvent>((msg) =>
            {
                _log.Info(nameof(CollectedSystemHardwareInfoEvent), $"RequesterID: {msg.RequestorId}");

                MapSystemHardwareEvent response;

                // A collection error is passed through unchanged, and the requester is answered
                // either way.
                if (msg.Info.IsError)
                {
                    response = new MapSystemHardwareEvent(msg.RequestorId, msg.Info.Error);
                }
                else
                {
                    response = new MapSystemHardwareEvent(msg.RequestorId, ConvertToSystemHardwareDetails(msg.Info.Ok));
                }

                TellRequester(msg.RequestorId, response);
            });

            Receive<CollectOperationMode>((msg) =>
            {
                _log.Info(nameof(CollectOperationMode), $"RequesterId: {msg.RequesterId}");

                SaveRequester(msg.RequesterId, Sender);
                var command = new ServiceBus.Akka.Messages.Commands.CollectSystemOperationMode(msg.RequesterId);
                _mediator.Tell(new Publish(nameof(CollectSystemOperationMode), command));
            });

            Receive<SystemOperationModeCollected>((msg) =>
            {
                
                _log.Info(nameof(SystemOperationModeCollected), $"RequesterID: {msg.RequesterId}");
                // msg.Info is forwarded as is, with no conversion.
                var response = new OperationModeCollected(msg.RequesterId, msg.Info);
                TellRequester(msg.RequesterId, response);
            });

            Receive<PersistOperationMode>((msg) =>
            {
                _log.Info(nameof(PersistOperationMode), $"RequesterId: {msg.RequesterId}, OperationMode {msg.OperationMode}");

                SaveRequester(msg.RequesterId, Sender);
                var command = new ServiceBus.Akka.Messages.Commands.PersistSystemOperationMode(msg.RequesterId, msg.OperationMode);
                _mediator.Tell(new Publish(nameof(PersistSystemOperationMode), command));
            });

            Receive<SystemOperationModePersisted>((msg) =>
            {
                _log.Info(nameof(SystemOperationModePersisted), $"RequesterID: {msg.RequesterId}");
                var response = new OperationModePersisted(msg.RequesterId, msg.Info);
                TellRequester(msg.RequesterId, response);
            });
        }

        //********** SAVE REQUESTERS *********************

         private void SaveRequester(Guid  requesterId, IActorRef sender, IPackageRepresentation? package)
        {
            // Every add rewrites the whole persisted map, not just the new entry.
            _requesters.Add(requesterId, (sender, sender.Path.ToString(), package));
            _requestersPersistance.PersistRequesters(_requesters);
        }

        private void SaveRequester(Guid requesterId, IActorRef sender)
        {
            // Used by every request type except InstallPackage, so those entries carry no package.
            SaveRequester(requesterId, sender, null);
        }

        private void TellRequester(Guid requesterId, object message)
        {
            // If the id is unknown, for example because it was already answered, the message is
            // dropped and nothing is persisted.
            if (_requesters.TryGetValue(requesterId, out var requester))
            {
                requester.Item1.Tell(message, Self);
                // Removing the entry after replying makes each non-install request get exactly one
                // answer; a second result for the same id is ignored.
                _requesters.Remove(requesterId);
                _requestersPersistance.PersistRequesters(_requesters);
            }
        }

        //***************** CONVERT FUNCTIONS *********************

        private SystemHardwareDetails ConvertToSystemHardwareDetails(SystemHardwareSummary details)
        {
            // Copies the fields one-to-one into the SDK type, in constructor order.
            return new SystemHardwareDetails(details.Manufacturer, details.SerialNumber, details.Model, details.SystemSKU, details.HostName, details.Cpu, details.Ram, details.ChassisType, details.FamilyName, details.Ctn);
        }

        /// <summary>
        /// Keeps name, version and owner.
        /// </summary>
        private PackageDetails ConvertToPackageDetails(IPackageRepresentation packageRepresentation) => new PackageDetails(packageRepresentation.Name, packageRepresentation.Version, packageRepresentation.Owner);

        /// <summary>
        /// Keeps only name and version; the owner is not included in the operation.
        /// </summary>
        private Ixdalin.SelreDor.SDK.DTOs.PackageOperation ConvertToPackageOperation(ServiceBus.Akka.DTO.Interface.IPackageRepresentation packageRepresentation) => new Ixdalin.SelreDor.SDK.DTOs.PackageOperation(packageRepresentation.Name, packageRepresentation.Version);

        /// <summary>
        /// Matching is exact on the status Name string. For example, "INSTALLING" maps to
        /// INSTALLING, which keeps the entry, while "FINISHED_SUCCESS" maps to FINISH_SUCCESS,
        /// which ends tracking in the status handler.
        /// </summary>
        private InstallationStatus ConvertToSDKInstallationStatus(ClientOperationStatus status) => status.Name switch
        {
            "STARTED" => InstallationStatus.START,
            "INSTALLING" => InstallationStatus.INSTALLING,
            "FINISHED_SUCCESS" => InstallationStatus.FINISH_SUCCESS,
            "FINISHED_ERROR" => InstallationStatus.FINISH_ERROR,
            "FINISHED_ERROR_ALREADYUPDATED" => InstallationStatus.FINISH_ERROR_ALREADYUPDATED,
            "FINISHED_ERROR_METADATA" => InstallationStatus.FINISH_ERROR_METADATA,
            _ => InstallationStatus.FINISH_ERROR,
        };

        #endregion
    }
}
