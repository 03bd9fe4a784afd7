/*
 * Drives one device through provisioning over cluster pub-sub. It waits for FinishProvision,
 * requests the device type, then requests installed packages and hardware details, and turns each
 * reply into modify operations published on the ModifyCommand topic. ResetActorState installs the
 * waiting behavior, which holds status reports; the actor then moves through CollectDeviceType,
 * Connected and Ready, and a CancelProvision in any of those three returns it to waiting. Platform
 * data comes from blocking Asks to the PlatformInfo actor and is converted to DTOs, which go by
 * blocking Asks to the DigitalTwinInfo actor. Each reply payload becomes an OperationDetails
 * addressed to the topic that FinishProvision supplied.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Akka.Actor;
using Akka.Cluster.Tools.PublishSubscribe;
using Akka.Dispatch;
using Akka.Logger.Serilog;
using Ixdalin.BelraRo.Akka.DTO;
using Ixdalin.BelraRo.Akka.DTO.Interface;
using Ixdalin.BelraRo.Akka.Messages.Commands;
using Ixdalin.BelraRo.Akka.Messages.Events;
using Ixdalin.Ditto.Akka;
using Ixdalin.Ditto.Akka.DTO;
using Ixdalin.Ditto.Akka.Messages.Commands;
using Ixdalin.Ditto.Akka.Messages.Events;
using Ixdalin.Foundation.Akka.LogHandler;
using Ixdalin.Foundation.Collections.Generic;
using Ixdalin.WindowsPlatform.Akka.Messages.Queries;

namespace Ixdalin.BelraRo.Akka.Actors
{
    /// <summary>
    /// Implements IWithUnboundedStash so the waiting behavior can keep OperationStatusChanged
    /// messages in Stash until provisioning finishes.
    /// </summary>
    public class BelraRoActor : ReceiveActor, IWithUnboundedStash
    {
        public const string Name = "BelraRoActor";
        public IStash Stash { get; set; }

        private readonly ILogging _log;
        /// <summary>
        /// Every request and every ModifyCommand goes out through this mediator as a Publish, and
        /// replies come back as messages on the topics subscribed in PreStart.
        /// </summary>
        private readonly IActorRef _mediator;
        /// <summary>
        /// Set by the two-argument constructor, or left null and resolved on first use by
        /// InitDigitalTwinInfo.
        /// </summary>
        private ICanTell _infoDigitalTwinActor;
        /// <summary>
        /// Set by the two-argument constructor, or left null and resolved on first use by
        /// InitPlatformInfo.
        /// </summary>
        private ICanTell _infoPlatformActor;
        /// <summary>
        /// Taken from FinishProvision and emptied by ResetActorState; it is sent in every Map
        /// request to the digital-twin actor.
        /// </summary>
        private string _deviceId;
        /// <summary>
        /// Publish topic from FinishProvision, emptied by ResetActorState; every OperationDetails
        /// built here is addressed to it.
        /// </summary>
        private string _modifyTopicPublish;
        /// <summary>
        /// Formatted device type from MappedDeviceTypeDetails, or empty when that reply is an
        /// error; only ConvertToDittoSoftwareDTO reads it. ResetActorState leaves it as is, and the
        /// next device-type reply overwrites it.
        /// </summary>
        private string _deviceType;
        /// <summary>
        /// A new Guid for each actor instance, attached to the MapDeviceTypeDetails,
        /// MapPackagesInstalled and MapDeviceHardwareDetails requests.
        /// </summary>
        private readonly Guid _requesterId;
        /// <summary>
        /// Limit on each blocking Ask below; an Ask still unanswered after ten seconds fails with
        /// an exception.
        /// </summary>
        private readonly TimeSpan _timeout;

        /// <summary>
        /// Subscribed in PreStart and unsubscribed in PostStop; each topic carries one of the
        /// message types the behaviors below receive.
        /// </summary>
        private readonly IEnumerable<string> topicsSubscribe = new List<string>() { 
            "CancelProvision",
            "FinishProvision",
            "MappedPackagesInstalled",
            "OperationStatusChanged",
            "MappedDeviceHardwareDetails",
            "MappedDeviceTypeDetails"
        };

        /// <summary>
        /// ResetActorState at the end installs the waiting behavior, so a new actor accepts only
        /// FinishProvision and OperationStatusChanged.
        /// </summary>
        public BelraRoActor()
        {
            _log = new Logging(Name, Context.GetLogger<SerilogLoggingAdapter>());
            _mediator = DistributedPubSub.Get(Context.System).Mediator;
            _requesterId = Guid.NewGuid();
            _timeout = TimeSpan.FromSeconds(10);
            ResetActorState();
        }

        /// <summary>
        /// this() runs first, so ResetActorState has already run when the injected references are
        /// stored; passing null for either keeps the lookup by path.
        /// </summary>
        public BelraRoActor(ICanTell infoDigitalTwinActor, ICanTell infoPlatformActor) : this()
        {
            _infoDigitalTwinActor = infoDigitalTwinActor;
            _infoPlatformActor = infoPlatformActor;
        }
        
        /// <summary>
        /// With no injected references, both collaborators are later found by path under /user of
        /// this actor system.
        /// </summary>
        public static Props CreateProps()
        {
            return Props.Create<BelraRoActor>();
        }

        public static Props CreateProps(ICanTell infoDigitalTwinActor, ICanTell infoPlatformActor)
        {
            return Props.Create(() => new BelraRoActor(infoDigitalTwinActor, infoPlatformActor));
        }
        
        /// <summary>
        /// The base implementation is not called, so a message that no current behavior handles is
        /// only logged at debug level and dropped. Examples are a CancelProvision while waiting, or
        /// a hardware reply during CollectDeviceType.
        /// </summary>
        protected override void Unhandled(object message)
        {
            _log.Debug(message.GetType().Name, "Message Unhandle");
        }

        protected override void PreStart()
        {
            _log.Debug("Started.");
            // One Subscribe per topic, with Self as the subscriber.
            topicsSubscribe.ForEach(topic => _mediator.Tell(new Subscribe(topic, Self)));
            base.PreStart();
        }

        protected override void PostStop()
        {
            _log.Debug("Stopped.");
            topicsSubscribe.ForEach(topic => _mediator.Tell(new Unsubscribe(topic, Self)));
            base.PostStop();
        }

        /// <summary>
        /// Behavior between FinishProvision and the device-type reply; package and hardware replies
        /// reaching it go to Unhandled.
        /// </summary>
        private void CollectDeviceType()
        {
            Receive<CancelProvision>(
                msg => {
                    _log.Info("CancelProvision", "CollectDeviceType", "I'm going to reset myselft");
                    ResetActorState();
                });
            // Status changes are still published here, now that a device id and a topic exist.
            Receive<OperationStatusChanged>(
                msg => {
                    _log.Info("OperationStatusChanged", $"Status: {msg.Status.Name}");
                    PublishOperationStatus(msg);
                });
            // Become runs before the two Publish calls so that their replies meet the Connected
            // handlers; an error reply still advances the actor, with _deviceType left empty.
            Receive<MappedDeviceTypeDetails>(
                msg => {
                    _deviceType = msg.Info.IsOk ? msg.Info.Ok.Formatted : string.Empty;
                    Become(Connected);
                    _mediator.Tell(new Publish("MapPackagesInstalled", new MapPackagesInstalled(_requesterId)));
                    _mediator.Tell(new Publish("MapDeviceHardwareDetails", new MapDeviceHardwareDetails(_requesterId)));
            });
        }

        /// <summary>
        /// Behavior once the device type is known, waiting for the package list that builds the
        /// first full snapshot; hardware details may arrive here or later in Ready.
        /// </summary>
        private void Connected()
        {
            Receive<CancelProvision>(
                msg => {
                    _log.Info("CancelProvision", "Connected", "I'm going to reset myselft");
                    ResetActorState();
                });
            Receive<OperationStatusChanged>(
                msg => {
                    _log.Info("OperationStatusChanged", $"Status: {msg.Status.Name}");
                    PublishOperationStatus(msg);
                });
            Receive<MappedPackagesInstalled>(
                msg => {
                    _log.Info("MappedPackagesInstalled", "Connected", "Preparing the machine snapshot");
                    PublishFullSnapshot(msg);
                });
            // ReceiveActor tries handlers in the order they were registered and takes the first
            // whose predicate matches. A reply that is neither IsError nor IsOk matches neither
            // handler and reaches Unhandled.
            Receive<MappedDeviceHardwareDetails>(
                msg => msg.Info.IsError, 
                msg => {
                    _log.Error("MappedDeviceHardwareDetails", "Connected", "Error Getting Device Hardware Details.");
                });
            Receive<MappedDeviceHardwareDetails>(
                msg => msg.Info.IsOk, 
                msg => {
                    _log.Info("MappedDeviceHardwareDetails", "Connected", "Lets get Ditto format");
                    HandleMappedDeviceDetails(msg.Info.Ok);
                });
        }

        /// <summary>
        /// Last behavior, entered after the full snapshot. A later package list only refreshes the
        /// installed-dependencies property and does not rebuild the snapshot.
        /// </summary>
        private void Ready()
        {
            Receive<CancelProvision>(
                msg => {
                    _log.Info("CancelProvision", "Ready", "I'm going to reset myselft");
                    ResetActorState();
                });
            Receive<MappedPackagesInstalled>(
                msg => {
                    _log.Info("MappedPackagesInstalled", "Ready", "====================================================================================================================================================== OPERATION COMPLETED");
                    PublishSoftwareInstalled(msg);
                });
            Receive<OperationStatusChanged>(
                msg => {
                    _log.Info("OperationStatusChanged", $"Status: {msg.Status.Name}");
                    PublishOperationStatus(msg);
                });
            Receive<MappedDeviceHardwareDetails>(
                msg => msg.Info.IsError, 
                msg =>     {
                    _log.Error("MappedDeviceHardwareDetails", "Ready", "Error Getting Device Hardware Details.");
                });
            // Hardware details are handled the same way as in Connected, so the type plate is
            // published whichever of the two behaviors receives the reply.
            Receive<MappedDeviceHardwareDetails>(
                msg => msg.Info.IsOk, 
                msg =>     {
                    _log.Info("MappedDeviceHardwareDetails", "Ready", "Lets get Ditto format");
                    HandleMappedDeviceDetails(msg.Info.Ok);
                });
        }

        /// <summary>
        /// Returns to waiting: empties the device id and the publish topic, re-queues anything
        /// stashed, and uses BecomeStacked to push a behavior that FinishProvision later pops.
        /// </summary>
        private void ResetActorState() 
        {
            _modifyTopicPublish = string.Empty;
            _deviceId = string.Empty;
            // When Stash has not been set the unstash is skipped; otherwise stashed messages go
            // back to the mailbox ahead of newer ones.
            if(Stash != null) {
                Stash.UnstashAll();
            }
            BecomeStacked(() =>  {
                Receive<FinishProvision>(
                    msg => {
                        _log.Info("FinishProvision", $"DeviceId:{msg.DeviceId} - TopicSubscribe:{msg.TopicSubscribe} - TopicPublish:{msg.TopicPublish}");
                        // Stashed status reports are re-queued before the pop but handled only
                        // after this handler returns. By then RequestDeviceType has switched to
                        // CollectDeviceType, so each report is published with the new device id
                        // and topic.
                        Stash.UnstashAll();
                        // Pops the waiting behavior, and Become in RequestDeviceType then replaces
                        // the one beneath it, so repeated cancel and finish cycles keep the stack
                        // at the same depth.
                        Context.UnbecomeStacked();                        
                        RequestDeviceType(msg);                        
                    });
                Receive<OperationStatusChanged>(
                    msg => {
                        _log.Info("OperationStatusChanged", $"Status: {msg.Status.Name}");                        
                        // A status report that arrives before FinishProvision is held, because no
                        // device id or publish topic exists yet to send it with.
                        Stash.Stash();
                    });
            });
        }

        /// <summary>
        /// Stores the device id and the topic used by every later Ask and OperationDetails, then
        /// requests the device type, whose reply CollectDeviceType handles.
        /// </summary>
        private void RequestDeviceType(FinishProvision msg)
        {
            _deviceId = msg.DeviceId;
            _modifyTopicPublish = msg.TopicPublish;
            Become(CollectDeviceType);
            _mediator.Tell(new Publish("MapDeviceTypeDetails", new MapDeviceTypeDetails(_requesterId)));            
        }

        /// <summary>
        /// Become(Ready) runs first, so the next package list goes to PublishSoftwareInstalled.
        /// Each Add step appends one operation when it succeeds, and logs and skips when it fails.
        /// If all three succeed the command holds three operations; if all fail it is still
        /// published with an empty array.
        /// </summary>
        private void PublishFullSnapshot(MappedPackagesInstalled msg)
        {
            Become(Ready);
            var operations = new List<IOperationDetails>();
            operations = AddSoftwareUpdatable(operations, msg);
            operations = AddNetworkInterfaces(operations);
            operations = AddHardwareDrives(operations);
            _mediator.Tell(new Publish("ModifyCommand", new ModifyCommand(operations.ToArray())));
        }
                
        /// <summary>
        /// Publishes at most one operation: the installed-dependencies property built from the
        /// package list alone.
        /// </summary>
        private void PublishSoftwareInstalled(MappedPackagesInstalled msg)
        {
            var operations = new List<IOperationDetails>();
            operations = AddSoftwareUpdatableInstalledDependencies(operations, msg);
            _mediator.Tell(new Publish("ModifyCommand", new ModifyCommand(operations.ToArray())));
        }

        /// <summary>
        /// Always tries the last-operation property, and also the last-failed-operation property
        /// when Status.Success is false. A failed status with both lookups succeeding yields two
        /// operations; if both lookups fail, an empty command is still published.
        /// </summary>
        private void PublishOperationStatus(OperationStatusChanged msg)
        {
            var operations = new List<IOperationDetails>();
            operations = AddSoftwareUpdatableLastOperation(operations, msg);
            if(!msg.Status.Success) {
                operations = AddSoftwareUpdatableLastFailedOperation(operations, msg);
            }
            _mediator.Tell(new Publish("ModifyCommand", new ModifyCommand(operations.ToArray())));
        }

        /// <summary>
        /// Copies the platform hardware fields into HardwareDetails and asks for the type-plate
        /// feature, then publishes it as a one-operation ModifyCommand.
        /// </summary>
        private void HandleMappedDeviceDetails(DeviceHardwareDetails details)
        {
            var dto = new HardwareDetails(
                details.Manufacturer,
                details.SerialNumber,
                details.Model,
                details.SystemSKU,
                details.HostName,
                details.Cpu,
                details.Ram,
                details.ChassisType,
                details.FamilyName,
                details.Ctn
            );
            var response = GetTypePlateThing(dto);
            // On an error reply only the log entry is made and no command is published.
            if(response.Response.IsError) {
                _log.Error("Error Getting Type Plate.");
                return;
            }
            var operation = new OperationDetails(_modifyTopicPublish, response.Response.Ok.Payload);
            _mediator.Tell(new Publish("ModifyCommand", new ModifyCommand(operation)));
        }

        /// <summary>
        /// Needs the operating-system info from the platform actor for the context part as well as
        /// the package list. If either the platform query or the twin mapping fails, updates comes
        /// back unchanged.
        /// </summary>
        private List<IOperationDetails> AddSoftwareUpdatable(List<IOperationDetails> updates, MappedPackagesInstalled msg)
        {
            var context = GetOperationSystemInfo();
            if (context.Info.IsError)
            {
                _log.Error("Error Getting Context Dependencies Info");
                return updates;
            }

            var dto = ConvertToDittoSoftwareDTO(msg.Packages, context.Info.Ok);
            var response = GetSoftwareUpdatableThing(dto);
            if(response.Response.IsError) {
                _log.Error("Error Getting Software Updatable.");
                return updates;
            }
            var operation = new OperationDetails(_modifyTopicPublish, response.Response.Ok.Payload);
            updates.Add(operation);
            return updates;
        }

        /// <summary>
        /// Platform query, conversion, then twin mapping; one operation is appended only when both
        /// calls succeed.
        /// </summary>
        private List<IOperationDetails> AddNetworkInterfaces(List<IOperationDetails> updates)
        {
            var network = GetNetworkInterfacesInfo();
            if (network.Info.IsError)
            {
                _log.Error("Error Getting Network Interfaces Info.");
                return updates;
            }

            var dto = ConvertToDittoNetworkInterfaces(network.Info.Ok);
            var response = GetNetworkInterfacesThing(dto);
            if(response.Response.IsError) {
                _log.Error("Error Getting Network Interfaces.");
                return updates;
            }
            var operation = new OperationDetails(_modifyTopicPublish, response.Response.Ok.Payload);
            updates.Add(operation);
            return updates;
        }

        /// <summary>
        /// Same steps as AddNetworkInterfaces, applied to the drive list.
        /// </summary>
        private List<IOperationDetails> AddHardwareDrives(List<IOperationDetails> updates)
        {
            var hardwareDrives = GetHardwareDrivesInfo();
            if (hardwareDrives.Info.IsError)
            {
                _log.Error("Error Getting Hardware Drives Info.");
                return updates;
            }

            var dto = ConvertToDittoHardwareDrivesDTO(hardwareDrives.Info.Ok);
            var response = GetHardwareDrivesThing(dto);
            if(response.Response.IsError) {
                _log.Error("Error Getting Hardware Drives Thing.");
                return updates;
            }
            var operation = new OperationDetails(_modifyTopicPublish, response.Response.Ok.Payload);
            updates.Add(operation);
            return updates;
        }

        /// <summary>
        /// Needs no platform query: only the package list is converted and mapped.
        /// </summary>
        private List<IOperationDetails> AddSoftwareUpdatableInstalledDependencies(List<IOperationDetails> updates, MappedPackagesInstalled msg)
        {            
            var dto = ConvertToDittoSWInstalled(msg.Packages);
            var response = GetSoftwareUpdatableInstalledDependenciesThing(dto);
            if(response.Response.IsError) {
                _log.Error("Error Getting Software Updatable Installed Dependencies.");
                return updates;
            }
            var operation = new OperationDetails(_modifyTopicPublish, response.Response.Ok.Payload);
            updates.Add(operation);
            return updates;
        }
                
        private List<IOperationDetails> AddSoftwareUpdatableLastOperation(List<IOperationDetails> updates, OperationStatusChanged msg)
        {
            var dto = ConvertToDittoLastOperationDTO(msg);
            var response = GetSoftwareUpdatableLastOperationThing(dto);
            if(response.Response.IsError) {
                _log.Error("Error Getting Software Updatable Last Operation.");
                return updates;
            }
            var operation = new OperationDetails(_modifyTopicPublish, response.Response.Ok.Payload);
            updates.Add(operation);
            return updates;
        }

        /// <summary>
        /// Uses the same LastOperationDetails conversion as AddSoftwareUpdatableLastOperation; only
        /// the requested property differs.
        /// </summary>
        private List<IOperationDetails> AddSoftwareUpdatableLastFailedOperation(List<IOperationDetails> updates, OperationStatusChanged msg)
        {
            var dto = ConvertToDittoLastOperationDTO(msg);
            var response = GetSoftwareUpdatableLastFailedOperationThing(dto);
            if(response.Response.IsError) {
                _log.Error("Error Getting Software Updatable Last Failed Operation.");
                return updates;
            }
            var operation = new OperationDetails(_modifyTopicPublish, response.Response.Ok.Payload);
            updates.Add(operation);
            return updates;
        }

        #region Ask DigitalTwinInfo

        /// <summary>
        /// Builds an ActorSelection for /user/DigitalTwinInfo in this system only when no reference
        /// was injected; later calls reuse the stored selection.
        /// </summary>
        private void InitDigitalTwinInfo()
        {
            if (_infoDigitalTwinActor == null)
            {
                _infoDigitalTwinActor =
                    Context.System.ActorSelection($"akka://{Context.System.Name}/user/DigitalTwinInfo");
            }
        }

        /// <summary>
        /// Each twin request carries _deviceId and DittoCommand.MODIFY and blocks until the reply
        /// arrives. The actor handles no other message meanwhile, and if no reply comes within
        /// _timeout the handler throws.
        /// </summary>
        private MappedSoftwareUpdatableFeature GetSoftwareUpdatableThing(SoftwareDetails dto)
        {
            InitDigitalTwinInfo();
            return _infoDigitalTwinActor
                .Ask<MappedSoftwareUpdatableFeature>(new MapSoftwareUpdatableFeature(_deviceId, dto, DittoCommand.MODIFY), _timeout)
                .GetAwaiter().GetResult();
        }

        private MappedTypePlateFeature GetTypePlateThing(HardwareDetails dto)
        {
            InitDigitalTwinInfo();
            return _infoDigitalTwinActor
                .Ask<MappedTypePlateFeature>(new MapTypePlateFeature(_deviceId, dto, DittoCommand.MODIFY), _timeout)
                .GetAwaiter().GetResult();
        }

        private MappedNetworkInterfaceFeature GetNetworkInterfacesThing(NetworkInterfacesDetails dto)
        {
            InitDigitalTwinInfo();
            return _infoDigitalTwinActor
                .Ask<MappedNetworkInterfaceFeature>(new MapNetworkInterfaceFeature(_deviceId, dto, DittoCommand.MODIFY), _timeout)
                .GetAwaiter().GetResult();
        }

        private MappedHardwareDrivesFeature GetHardwareDrivesThing(HardwareDrivesDetails dto)
        {
            InitDigitalTwinInfo();
            return _infoDigitalTwinActor
                .Ask<MappedHardwareDrivesFeature>(new MapHardwareDrivesFeature(_deviceId, dto, DittoCommand.MODIFY), _timeout)
                .GetAwaiter().GetResult();
        }

        private MappedSoftwareUpdatableInstalledDependenciesProperty GetSoftwareUpdatableInstalledDependenciesThing(
            SoftwareInstalledDetails dto)
        {
            InitDigitalTwinInfo();
            return _infoDigitalTwinActor
                .Ask<MappedSoftwareUpdatableInstalledDependenciesProperty>(
                    new MapSoftwareUpdatableInstalledDependenciesProperty(_deviceId, dto, DittoCommand.MODIFY), _timeout)
                .GetAwaiter().GetResult();
        }
        
        private MappedSoftwareUpdatableLastOperationProperty GetSoftwareUpdatableLastOperationThing(
            LastOperationDetails dto)
        {
            InitDigitalTwinInfo();
            return _infoDigitalTwinActor
                .Ask<MappedSoftwareUpdatableLastOperationProperty>(
                    new MapSoftwareUpdatableLastOperationProperty(_deviceId, dto, DittoCommand.MODIFY), _timeout)
                .GetAwaiter().GetResult();
        }
                
        private MappedSoftwareUpdatableLastFailedOperationProperty GetSoftwareUpdatableLastFailedOperationThing(
            LastOperationDetails dto)
        {
            InitDigitalTwinInfo();
            return _infoDigitalTwinActor
                .Ask<MappedSoftwareUpdatableLastFailedOperationProperty>(
                    new MapSoftwareUpdatableLastFailedOperationProperty(_deviceId, dto, DittoCommand.MODIFY), _timeout)
                .GetAwaiter().GetResult();
        }

        #endregion

        #region Ask PlatformInfo

        /// <summary>
        /// Same lazy lookup as InitDigitalTwinInfo, for /user/PlatformInfo.
        /// </summary>
        private void InitPlatformInfo()
        {
            if (_infoPlatformActor == null)
            {
                _infoPlatformActor = Context.System.ActorSelection($"akka://{Context.System.Name}/user/PlatformInfo");
            }
        }

        private MappedHardwareInfo GetHardwareInfo()
        {
            InitPlatformInfo();
            return _infoPlatformActor
                .Ask<MappedHardwareInfo>(new MapHardwareInfo(), _timeout)
                .GetAwaiter().GetResult();
        }

        /// <summary>
        /// Platform queries carry no device id; each blocks up to _timeout in the same way as the
        /// twin requests.
        /// </summary>
        private MappedHardwareDrivesInfo GetHardwareDrivesInfo()
        {
            InitPlatformInfo();
            return _infoPlatformActor
                .Ask<MappedHardwareDrivesInfo>(new MapHardwareDrivesInfo(), _timeout)
                .GetAwaiter().GetResult();
        }

        private MappedNetworkInterfacesInfo GetNetworkInterfacesInfo()
        {
            InitPlatformInfo();
            return _infoPlatformActor
                .Ask<MappedNetworkInterfacesInfo>(new MapNetworkInterfacesInfo(), _timeout)
                .GetAwaiter().GetResult();
        }

        private MappedOperationSystemInfo GetOperationSystemInfo()
        {
            InitPlatformInfo();
            return _infoPlatformActor
                .Ask<MappedOperationSystemInfo>(new MapOperationSystemInfo(), _timeout)
                .GetAwaiter().GetResult();
        }
        #endregion
    
        #region DTOs

        /// <summary>
        /// Rebuilds the interface map entry by entry through ConvertToDittoNetworkInterface;
        /// Dictionary.Add throws if the source yields the same key twice.
        /// </summary>
        private NetworkInterfacesDetails ConvertToDittoNetworkInterfaces(Ixdalin.WindowsPlatform.Akka.DTO.Interface.INetworkInterfacesDetails networkInterfacesInfo)
        {
            var networkInterfaces = new Dictionary<string, Ixdalin.Ditto.Akka.DTO.Interface.INetworkInterfaceDetails>();
            networkInterfacesInfo.NetworkInterfaces.ForEach(interf => networkInterfaces.Add(interf.Key, ConvertToDittoNetworkInterface(interf.Value)));
            return new NetworkInterfacesDetails(networkInterfaces);
        }

        private NetworkInterfaceDetails ConvertToDittoNetworkInterface(Ixdalin.WindowsPlatform.Akka.DTO.Interface.INetworkInterfaceDetails networkInterfaceInfo)
        {
            return new NetworkInterfaceDetails(
                networkInterfaceInfo.Name,
                networkInterfaceInfo.IPv6,
                networkInterfaceInfo.IPv4,
                networkInterfaceInfo.MAC,
                networkInterfaceInfo.Description
                );
        }

        /// <summary>
        /// Rebuilds the drive map entry by entry, keeping the source keys; Dictionary.Add throws on
        /// a repeated key.
        /// </summary>
        private HardwareDrivesDetails ConvertToDittoHardwareDrivesDTO(Ixdalin.WindowsPlatform.Akka.DTO.Interface.IHardwareDrivesDetails hardwareDrivesInfo)
        {
            var hardwareDrives = new Dictionary<string, Ixdalin.Ditto.Akka.DTO.Interface.IHardwareDriveDetails>();
            hardwareDrivesInfo.HardwareDrives.ForEach(drive => hardwareDrives.Add(drive.Key, ConvertToDittoHardwareDriveDTO(drive.Value)));
            return new HardwareDrivesDetails(hardwareDrives);
        }

        private HardwareDriveDetails ConvertToDittoHardwareDriveDTO(Ixdalin.WindowsPlatform.Akka.DTO.Interface.IHardwareDriveDetails hardwareDriveInfo)
        {
            return new HardwareDriveDetails(
                hardwareDriveInfo.Name,
                hardwareDriveInfo.SizeInGB,
                hardwareDriveInfo.VolumeLabel
                );
        }

        /// <summary>
        /// The package keys become the module keys unchanged; Dictionary.Add throws on a repeated
        /// key.
        /// </summary>
        private SoftwareInstalledDetails ConvertToDittoSWInstalled(IEnumerable<KeyValuePair<string, IPackageDetails>> packages)
        {
            var softwareModules = new Dictionary<string, Ixdalin.Ditto.Akka.DTO.Interface.ISoftwareModuleDetails>();
            packages.ForEach(package => softwareModules.Add(package.Key, ConvertToDittoSoftwareModuleDTO(package.Value)));
            return new SoftwareInstalledDetails(softwareModules);
        }

        /// <summary>
        /// Builds three parts: _deviceType, the packages as installed software, and the operating
        /// systems as context. Both maps take their keys from the source, and an empty _deviceType
        /// is passed through as it is.
        /// </summary>
        private SoftwareDetails ConvertToDittoSoftwareDTO(
            IEnumerable<KeyValuePair<string, IPackageDetails>> softwareInfo,
            Ixdalin.WindowsPlatform.Akka.DTO.Interface.IOperationSystemsDetails contextInfo
        )
        {
            var softwareInstalled = new Dictionary<string, Ixdalin.Ditto.Akka.DTO.Interface.ISoftwareModuleDetails>();
            var contextInstalled = new Dictionary<string, Ixdalin.Ditto.Akka.DTO.Interface.ISoftwareModuleDetails>();
            softwareInfo.ForEach(soft => softwareInstalled.Add(soft.Key, ConvertToDittoSoftwareModuleDTO(soft.Value)));
            contextInfo.OperationSystems.ForEach(soft => contextInstalled.Add(soft.Key, ConvertToDittoSoftwareModuleDTO(soft.Value)));
            return new SoftwareDetails(
                _deviceType,
                new SoftwareInstalledDetails(softwareInstalled),
                new SoftwareContextDetails(contextInstalled)
            );
        }

        /// <summary>
        /// Overload for package entries; it passes Name, Version, Publisher and Type to the
        /// four-argument constructor.
        /// </summary>
        private SoftwareModuleDetails ConvertToDittoSoftwareModuleDTO(IPackageDetails softInfo)
        {
            return new SoftwareModuleDetails(
                softInfo.Name,
                softInfo.Version,
                softInfo.Publisher,
                softInfo.Type
            );
        }

        /// <summary>
        /// Overload for operating-system entries; it passes Name, Version and BuildNumber to the
        /// three-argument constructor.
        /// </summary>
        private SoftwareModuleDetails ConvertToDittoSoftwareModuleDTO(Ixdalin.WindowsPlatform.Akka.DTO.Interface.IOperationSystemDetails osInfo)
        {
            return new SoftwareModuleDetails(
                osInfo.Name,
                osInfo.Version,
                osInfo.BuildNumber
            );
        }

        /// <summary>
        /// Copies the event's correlation id, sender message and software name and version, plus
        /// the names of Status and StatusCode; both last-operation properties use the result.
        /// </summary>
        private LastOperationDetails ConvertToDittoLastOperationDTO(OperationStatusChanged operationInfo)
        {
            return new LastOperationDetails(
                operationInfo.CorrelationId,
                operationInfo.Status.Name,
                operationInfo.SenderMessage,
                operationInfo.SoftwareName,
                operationInfo.SoftwareVersion,
                operationInfo.StatusCode.Name
            );
        }
        #endregion
    }
}
