/*
 * Tracks one device's software state during and after provisioning and publishes digital-twin
 * changes through the cluster's distributed pub-sub mediator. The actor starts in a stacked
 * waiting behavior: a FinishProvision records the device id and schedules a randomized start-up
 * delay, and when that delay fires the actor requests device operation status, package licenses
 * and gateway-service availability. It then moves through CollectingDeviceOperationStatus,
 * CollectingPackagesInstalled and Connected as the mapped replies arrive, turning each through
 * IDigitalTwinMapper into PublishChanges messages. Operation-status, install, license and gateway
 * messages are handled the same way in all three post-delay states, and CancelProvision in any of
 * them returns the actor to waiting.
 */
namespace Ixdalin.BelraRo.Akka.Features.Software.Actors;

using global::Akka.Actor;
using global::Akka.Cluster.Tools.PublishSubscribe;
using global::Akka.Dispatch;
using global::Akka.Event;

using Ixdalin.BelraRo.Akka.Extensions;
using Ixdalin.BelraRo.Akka.Features.Provisioning.Messages.Commands;
using Ixdalin.BelraRo.Akka.Features.Provisioning.Messages.Events;
using Ixdalin.BelraRo.Akka.Features.Software.DTOs;
using Ixdalin.BelraRo.Akka.Features.Software.Messages.Commands;
using Ixdalin.BelraRo.Akka.Features.Software.Messages.Events;
using Ixdalin.BelraRo.Akka.Features.Software.ValueObject;
using Ixdalin.BelraRo.Akka.Messages.Commands;
using Ixdalin.BelraRo.Akka.Services.Contracts;

using Ixdalin.Foundation.Collections.Generic;
using FinishProvision = Ixdalin.BelraRo.Akka.Features.Provisioning.Messages.Commands.FinishProvision;
using CancelProvision = Ixdalin.BelraRo.Akka.Features.Provisioning.Messages.Commands.CancelProvision;
using MapPackagesInstalled = Ixdalin.BelraRo.Akka.Features.Software.Messages.Commands.MapPackagesInstalled;

/// <summary>
/// Implements IWithUnboundedStash so that OperationStatusChanged messages arriving during the
/// start-up delay can be held and replayed once the delay ends.
/// </summary>
public class SoftwareManager : ReceiveActor, IWithUnboundedStash
{
    public const string Name = nameof(SoftwareManager);

    private readonly ILoggingAdapter _log;
    private readonly IActorRef _mediator;
    /// <summary>
    /// Produces every outgoing twin payload and install detail; when one of its Try methods returns
    /// false, nothing is published for that message.
    /// </summary>
    private readonly IDigitalTwinMapper _digitalTwinMapper;

    /// <summary>
    /// The initializer leaves this null, and ResetSelfState, which also runs from the constructor,
    /// reaches it through a null-conditional.
    /// </summary>
    public IStash Stash { get; set; } = default!;

    /// <summary>
    /// Empty until a FinishProvision arrives, and cleared on every reset or cancel; it is passed to
    /// every twin mapping call.
    /// </summary>
    private string _deviceId;
    /// <summary>
    /// Set by MappedDeviceOperationStatus and read, through Formatted, only by the full mapping in
    /// CollectingPackagesInstalled.
    /// </summary>
    private DeviceOperationStatus _deviceOperationStatus;
    /// <summary>
    /// A separate dictionary copied from the MappedDeviceOperationStatus message, kept for the same
    /// full mapping.
    /// </summary>
    private IDictionary<string, OperationSystemDetails> _deviceOperationSystems;
    /// <summary>
    /// Handle to the scheduled ProvisionStartupDelayed message, kept so that a CancelProvision
    /// during the wait can stop it; null until the first FinishProvision.
    /// </summary>
    private ICancelable _startupDelay;

    /// <summary>
    /// Subscribed in PreStart and unsubscribed in PostStop; the Mapped* topics carry the replies to
    /// the Map* commands this actor publishes, and the others carry provisioning and operation
    /// input.
    /// </summary>
    private readonly string[] _topicsSubscribe =
    [
        CancelProvision.TOPIC,
        FinishProvision.TOPIC,
        InstallOperation.TOPIC,
        MappedPackagesInstalled.TOPIC,
        OperationStatusChanged.TOPIC,
        MappedDeviceOperationStatus.TOPIC,
        MappedPackagesLicenses.TOPIC,
        MappedGatewayServiceAvailable.TOPIC
    ];

    public SoftwareManager(IDigitalTwinMapper digitalTwinMapper)
    {
        ArgumentNullException.ThrowIfNull(digitalTwinMapper);

        _digitalTwinMapper = digitalTwinMapper;
        _log = Context.GetLogger();
        _mediator = DistributedPubSub.Get(Context.System).Mediator;

        // Runs at construction so the actor begins in the waiting behavior; the same method is
        // called again on each CancelProvision after the delay.
        ResetSelfState();
    }

    public static Props CreateProps(IDigitalTwinMapper digitalTwinMapper) => Props.Create<SoftwareManager>(digitalTwinMapper);

    protected override void PreStart()
    {
        // One Subscribe per topic with Self as subscriber, so messages published on these topics
        // anywhere in the cluster are delivered to this actor.
        _topicsSubscribe.ForEach(topic => _mediator.Tell(new Subscribe(topic, Self)));

        base.PreStart();
    }

    protected override void PostStop()
    {
        _topicsSubscribe.ForEach(topic => _mediator.Tell(new Unsubscribe(topic, Self)));

        base.PostStop();
    }

    /// <summary>
    /// Clears the device id and pushes the waiting behavior, where only the four messages below
    /// are handled. Other subscribed messages, such as InstallOperation, go unhandled until the
    /// delay ends.
    /// </summary>
    private void ResetSelfState()
    {
        _deviceId = string.Empty;

        // Messages unstashed here are dequeued only after the current handler returns, and by then
        // the waiting behavior pushed below is already active.
        Stash?.UnstashAll();

        BecomeStacked(() =>
        {
            Receive<FinishProvision>(msg =>
            {
                _log.ReceiveMessageInfo(Name, msg, Sender);
                _deviceId = msg.DeviceId;

                // Random.Next excludes its upper bound, so a minimum of 5 and a maximum of 10 give
                // a whole-second delay of 5 to 9 seconds. Equal bounds give exactly that value,
                // and a minimum above the maximum makes Next throw.
                var interval = TimeSpan.FromSeconds(new Random().Next(msg.StartUpDelayMinimumInSeconds, msg.StartUpDelayMaximumInSeconds));

                // The delayed message carries the provision's correlation id and keeps the
                // FinishProvision sender as its sender.
                _startupDelay = Context.System.Scheduler.ScheduleTellOnceCancelable(interval, Self, new ProvisionStartupDelayed(msg.CorrelationId), Sender);
            });

            // A cancel during the start-up delay stops the pending delay and clears the device id.
            Receive<CancelProvision>(msg =>
            {
                _log.ReceiveMessageInfo(Name, msg, Sender);
                _startupDelay?.Cancel();
                _deviceId = string.Empty;
            });

            Receive<OperationStatusChanged>(msg =>
            {
                _log.ReceiveMessageInfo(Name, msg, Sender, "Stashing");

                // Held rather than mapped while waiting; ProvisionStartupDelayed replays it, and
                // the collecting behavior then publishes it.
                Stash.Stash();
            });

            Receive<ProvisionStartupDelayed>(msg =>
            {
                // Unstashed messages go to the front of the mailbox but run only after this
                // handler returns, so CollectingDeviceOperationStatus, set below, handles them
                // instead of the waiting behavior.
                Stash.UnstashAll();

                // Pops the waiting behavior pushed by ResetSelfState, and Become then replaces the
                // behavior underneath it.
                Context.UnbecomeStacked();

                Become(CollectingDeviceOperationStatus);

                // The three requests share the provision's correlation id. Only the device
                // operation status reply advances the state; license and gateway replies are
                // published whenever they arrive.
                var mapDeviceOperationStatus = new MapDeviceOperationStatus(msg.CorrelationId);
                _mediator.Tell(new Publish(MapDeviceOperationStatus.TOPIC, mapDeviceOperationStatus));

                var mapPackagesLicenses = new MapPackagesLicenses(msg.CorrelationId);
                _mediator.Tell(new Publish(MapPackagesLicenses.TOPIC, mapPackagesLicenses));

                var mapGatewayServiceAvailable = new MapGatewayServiceAvailable(msg.CorrelationId);
                _mediator.Tell(new Publish(MapGatewayServiceAvailable.TOPIC, mapGatewayServiceAvailable));
            });
        });
    }

    private void CollectingDeviceOperationStatus()
    {
        Receive<MappedDeviceOperationStatus>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);

            _deviceOperationStatus = new(msg.Type, msg.OperationMode, msg.DeviceModel);
            _deviceOperationSystems = msg.OperationSystems.ToDictionary(kvp => kvp.Key, kvp => kvp.Value);

            // Later states have no handler for MappedDeviceOperationStatus, so status and systems
            // are captured once per provisioning.
            Become(CollectingPackagesInstalled);

            var mapPackagesInstalled = new MapPackagesInstalled(msg.CorrelationId);
            _mediator.Tell(new Publish(MapPackagesInstalled.TOPIC, mapPackagesInstalled));
        });

        Receive<CancelProvision>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender, nameof(CollectingDeviceOperationStatus));

            // Pushes the waiting behavior on top of this one; the next ProvisionStartupDelayed
            // pops it, and Become restarts the collection from the beginning.
            ResetSelfState();
        });

        Receive<OperationStatusChanged>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender, nameof(CollectingDeviceOperationStatus));

            PublishOperationStatus(msg);
        });

        Receive<InstallOperation>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender, nameof(CollectingDeviceOperationStatus));

            PublishInstallCommand(msg);
        });

        Receive<MappedPackagesLicenses>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender, nameof(CollectingDeviceOperationStatus));

            PublishSoftwareLicenses(msg);
        });

        Receive<MappedGatewayServiceAvailable>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender, nameof(CollectingDeviceOperationStatus));

            PublishGatewayService(msg);
        });
    }

    private void CollectingPackagesInstalled()
    {
        Receive<MappedPackagesInstalled>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender, nameof(CollectingPackagesInstalled));

            // Combines the stored device id, formatted operation status and operation systems with
            // a copy of the packages into one full software twin.
            if (!_digitalTwinMapper.TryMapFullSoftwareDetails(msg.CorrelationId, _deviceId, _deviceOperationStatus.Formatted, _deviceOperationSystems, msg.Packages.ToDictionary(kvp => kvp.Key, kvp => kvp.Value), out var content))
            {
                // After a failed mapping the actor stays in this state, so a later
                // MappedPackagesInstalled tries the full mapping again.
                _log.Debug("[{ReceiverName}] No Digital Twin of Full Software", Name);
                return;
            }

            var publishChanges = new PublishChanges(msg.CorrelationId, content);
            _mediator.Tell(new Publish(PublishChanges.TOPIC, publishChanges));

            // Only a successful full mapping reaches Connected, where later package updates use
            // the software-only mapping.
            Become(Connected);
        });

        Receive<CancelProvision>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender, nameof(CollectingPackagesInstalled));

            ResetSelfState();
        });

        Receive<OperationStatusChanged>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender, nameof(CollectingPackagesInstalled));

            PublishOperationStatus(msg);
        });

        Receive<InstallOperation>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender, nameof(CollectingPackagesInstalled));

            PublishInstallCommand(msg);
        });

        Receive<MappedPackagesLicenses>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender, nameof(CollectingPackagesInstalled));

            PublishSoftwareLicenses(msg);
        });

        Receive<MappedGatewayServiceAvailable>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender, nameof(CollectingPackagesInstalled));

            PublishGatewayService(msg);
        });
    }

    private void Connected()
    {
        Receive<MappedPackagesInstalled>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender, nameof(Connected));

            // Once the full twin has been published, package updates map only the software details
            // for the device id.
            if (!_digitalTwinMapper.TryMapSoftwareDetails(msg.CorrelationId, _deviceId, msg.Packages.ToDictionary(kvp => kvp.Key, kvp => kvp.Value), out var content))
            {
                _log.Debug("[{ReceiverName}] No Digital Twin of Software", Name);
                return;
            }

            _mediator.Tell(new Publish(PublishChanges.TOPIC, new PublishChanges(msg.CorrelationId, content)));

            // Registers the same handlers again, so the actor remains in Connected.
            Become(Connected);
        });

        Receive<CancelProvision>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender, nameof(Connected));

            ResetSelfState();
        });

        Receive<OperationStatusChanged>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender, nameof(Connected));

            PublishOperationStatus(msg);
        });

        Receive<InstallOperation>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender, nameof(Connected));

            PublishInstallCommand(msg);
        });

        Receive<MappedPackagesLicenses>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender, nameof(Connected));

            PublishSoftwareLicenses(msg);
        });

        Receive<MappedGatewayServiceAvailable>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender, nameof(Connected));

            PublishGatewayService(msg);
        });
    }

    private void PublishOperationStatus(OperationStatusChanged msg)
    {
        // Passes the operation's own fields through; when mapping fails, the status change is
        // dropped without a log entry.
        if (_digitalTwinMapper.TryMapSoftwareOperationStatus(msg.CorrelationId, _deviceId, msg.OperationCorrelationId, msg.Status, msg.SenderMessage, msg.StatusCode, msg.PackageName, msg.PackageVersion, msg.Progress, out var content))
        {
            var publishChanges = new PublishChanges(msg.CorrelationId, content);
            _mediator.Tell(new Publish(PublishChanges.TOPIC, publishChanges));
        }
    }

    private void PublishInstallCommand(InstallOperation msg)
    {
        // When mapping fails, the actor publishes a FINISHED_REJECTED twin change with
        // E_COMMAND_ERROR, empty operation id, message, package name and version, and progress 0,
        // instead of an install command.
        if (!_digitalTwinMapper.TryMapInstallOperation(msg.CorrelationId, msg.Content, out var detail, out var ex))
        {
            _log.Debug("[{ReceiverName}] Bad Install Operation > {Reason}", Name, ex.Message);

            if (_digitalTwinMapper.TryMapSoftwareOperationStatus(msg.CorrelationId, _deviceId, string.Empty, BelraRoperationStatus.FINISHED_REJECTED, string.Empty, BelraRoStatusCode.E_COMMAND_ERROR, string.Empty, string.Empty, 0, out var content))
            {
                var publishChanges = new PublishChanges(msg.CorrelationId, content);
                _mediator.Tell(new Publish(PublishChanges.TOPIC, publishChanges));
            }

            return;
        }

        // Only a successfully mapped install detail is published as an InstallCommand, under the
        // same correlation id.
        var installCommand = new InstallCommand(msg.CorrelationId, detail);
        _mediator.Tell(new Publish(InstallCommand.TOPIC, installCommand));
    }

    private void PublishSoftwareLicenses(MappedPackagesLicenses msg)
    {
        // License updates are mapped with the device id on every arrival in any post-delay state;
        // a failed mapping is only logged at debug level.
        if (!_digitalTwinMapper.TrySoftwareLicenseDetails(msg.CorrelationId, _deviceId, msg.Licenses, out var content))
        {
            _log.Debug("[{ReceiverName}] No Digital Twin of Software License", Name);
            return;
        }

        var publishChanges = new PublishChanges(msg.CorrelationId, content);
        _mediator.Tell(new Publish(PublishChanges.TOPIC, publishChanges));
    }

    private void PublishGatewayService(MappedGatewayServiceAvailable msg)
    {
        // The provider and details from the reply are mapped onto the device's twin, and a failed
        // mapping is only logged at debug level.
        if (!_digitalTwinMapper.TryMapGatewayService(msg.CorrelationId, _deviceId, msg.Provider, msg.Details, out var content))
        {
            _log.Debug("[{ReceiverName}] No Digital Twin of Gateway Service", Name);
            return;
        }

        var publishChanges = new PublishChanges(msg.CorrelationId, content);
        _mediator.Tell(new Publish(PublishChanges.TOPIC, publishChanges));
    }
}
