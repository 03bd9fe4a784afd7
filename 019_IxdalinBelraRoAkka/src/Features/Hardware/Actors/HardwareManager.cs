/*
 * Drives one device's hardware reporting over Akka distributed pub-sub. After a FinishProvision
 * the actor waits a random start-up delay, then asks for hardware, drive and network-interface
 * mappings. It turns each successful reply into a digital twin change and publishes it, and turns
 * reboot operations into reboot commands. The actor has two behaviours: Disconnected until the
 * delay fires, then Connected. CancelProvision clears the stored device id and returns it to
 * Disconnected. The device id is the state shared between the behaviours and is read by every
 * mapping handler.
 */
using System;
using System.Linq;
using Akka.Actor;
using Akka.Cluster.Tools.PublishSubscribe;
using Akka.Event;
using Ixdalin.BelraRo.Akka.Extensions;
using Ixdalin.BelraRo.Akka.Features.Hardware.DTO;
using Ixdalin.BelraRo.Akka.Features.Hardware.Messages.Commands;
using Ixdalin.BelraRo.Akka.Features.Hardware.Messages.Events;
using Ixdalin.BelraRo.Akka.Features.Provisioning.Messages.Commands;
using Ixdalin.BelraRo.Akka.Features.Provisioning.Messages.Events;
using Ixdalin.BelraRo.Akka.Messages.Commands;
using Ixdalin.BelraRo.Akka.Messages.Events.Contract;
using Ixdalin.BelraRo.Akka.Services.Contracts;
using FinishProvision = Ixdalin.BelraRo.Akka.Features.Provisioning.Messages.Commands.FinishProvision;
using CancelProvision = Ixdalin.BelraRo.Akka.Features.Provisioning.Messages.Commands.CancelProvision;
using Ixdalin.Foundation.Collections.Generic;

namespace Ixdalin.BelraRo.Akka.Features.Hardware.Actors
{
    public class HardwareManager : ReceiveActor
    {
        #region Fields

        public const string Name = nameof(HardwareManager);

        /// <summary>
        /// Set by FinishProvision and passed to each hardware mapping call. ResetSelfState empties
        /// it.
        /// </summary>
        private string _deviceId;
        private readonly ILoggingAdapter _log;
        private readonly IActorRef _mediator;
        private readonly IDigitalTwinMapper _digitalTwinMapper;
        /// <summary>
        /// Handle to the pending ProvisionStartupDelayed tick. It stays null until the first
        /// FinishProvision arrives.
        /// </summary>
        private ICancelable _startupDelay;

        /// <summary>
        /// Covers the messages of both behaviours. Mapped replies and RebootOperation that arrive
        /// while Disconnected find no handler.
        /// </summary>
        private readonly string[] _topicsSubscribe =
        [
            CancelProvision.TOPIC,
            FinishProvision.TOPIC,
            MappedDeviceHardware.TOPIC,
            MappedDeviceHardwareDrives.TOPIC,
            MappedDeviceNetworkInterfaces.TOPIC,
            RebootOperation.TOPIC
        ];

        #endregion

        #region Properties
        #endregion

        #region Methods: Creation

        public HardwareManager(IDigitalTwinMapper digitalTwinMapper)
        {
            ArgumentNullException.ThrowIfNull(digitalTwinMapper);

            _digitalTwinMapper = digitalTwinMapper;

            _log = Context.GetLogger();
            _mediator = DistributedPubSub.Get(Context.System).Mediator;

            // Become here installs the Disconnected handlers, so the actor starts out waiting for
            // FinishProvision.
            ResetSelfState();
        }

        public static Props CreateProps(IDigitalTwinMapper digitalTwinMapper)
        {
            // The closure captures one mapper reference, so each actor created from these Props
            // gets that same instance.
            return Props.Create(() => new HardwareManager(digitalTwinMapper));
        }

        #endregion

        #region Methods: Messaging

        #region Override(s)

        protected override void PreStart()
        {
            _topicsSubscribe.ForEach(topic =>
            {
                // Each topic gets its own subscription with Self as the subscriber, so published
                // messages on these topics reach this actor.
                _mediator.Tell(new Subscribe(topic, Self));
            });

            base.PreStart();
        }

        protected override void PostStop()
        {
            _topicsSubscribe.ForEach(topic =>
            {
                // Drops each subscription so the mediator stops sending to a stopped actor.
                _mediator.Tell(new Unsubscribe(topic, Self));
            });

            base.PostStop();
        }

        #endregion

        #region ::: Behaviours :::

        private void Disconnected()
        {
            Receive<CancelProvision>(msg =>
            {
                _log.ReceiveMessageInfo(Name, msg, Sender);

                // Without this, a tick that is already scheduled would later switch a cancelled
                // actor to Connected and send the map requests. The null check covers a cancel
                // that arrives before any FinishProvision.
                _startupDelay?.Cancel();
                ResetSelfState();
            });

            Receive<FinishProvision>(msg =>
            {
                _log.ReceiveMessageInfo(Name, msg, Sender);

                _deviceId = msg.DeviceId;

                // Random.Next excludes its upper bound. With a minimum of 5 and a maximum of 10,
                // the delay is 5 to 9 whole seconds. Equal bounds give exactly that value, and a
                // minimum above the maximum throws.
                var delay = TimeSpan.FromSeconds(new Random().Next(msg.StartUpDelayMinimumInSeconds, msg.StartUpDelayMaximumInSeconds));

                // The tick is sent to Self with the original sender and correlation id, so the
                // later requests keep the provisioning correlation.
                _startupDelay = Context.System.Scheduler.ScheduleTellOnceCancelable(delay, Self, new ProvisionStartupDelayed(msg.CorrelationId), Sender);
            });

            Receive<ProvisionStartupDelayed>(msg =>
            {
                // Switches to the Connected handlers, so the Mapped replies to the three requests
                // below are handled, which Disconnected does not do.
                Become(Connected);

                // The three requests share the provisioning correlation id. Each one goes to its
                // own topic.
                var payload1 = new MapDeviceHardware(msg.CorrelationId);
                _mediator.Tell(new Publish(MapDeviceHardware.TOPIC, payload1));

                var payload2 = new MapDeviceHardwareDrives(msg.CorrelationId);
                _mediator.Tell(new Publish(MapDeviceHardwareDrives.TOPIC, payload2));

                var payload3 = new MapDeviceNetworkInterfaces(msg.CorrelationId);
                _mediator.Tell(new Publish(MapDeviceNetworkInterfaces.TOPIC, payload3));
            });
        }

        private void Connected()
        {
            // CancelProvision is also handled in Disconnected, where it cancels a pending
            // start-up delay.
            Receive<CancelProvision>(msg =>
            {
                _log.ReceiveMessageInfo(Name, msg, Sender);

                // No timer can be pending here, so only the reset is needed. After it, the actor
                // waits for a new FinishProvision and delay before it handles mappings again.
                ResetSelfState();
            });

            // Handlers are chosen by predicate. An error outcome is only logged and nothing is
            // published.
            Receive<MappedDeviceHardware>(
                msg => msg.Outcome.IsError,
                msg =>
                {
                    _log.ReceiveMessageInfo(Name, msg, Sender);
                });

            Receive<MappedDeviceHardware>(
                msg => msg.Outcome.IsOk,
                msg =>
                {
                    _log.ReceiveMessageInfo(Name, msg, Sender);

                    // Combines the correlation id, the device id from FinishProvision and the Ok
                    // payload. When the mapper returns false, only a debug line is written and no
                    // change is published.
                    var isMapped = _digitalTwinMapper.TryMapHardwareDetails(msg.CorrelationId, _deviceId, msg.Outcome.Ok, out var twin);
                    if (!isMapped)
                    {
                        _log.Debug("[{ReceiverName}] No Digital Twin of Hardware", Name);
                        return;
                    }

                    var payload = new PublishChanges(msg.CorrelationId, twin);
                    _mediator.Tell(new Publish(PublishChanges.TOPIC, payload));
                });

            Receive<MappedDeviceHardwareDrives>(
                msg => msg.Outcome.IsError,
                msg =>
                {
                    _log.ReceiveMessageInfo(Name, msg, Sender);
                });

            Receive<MappedDeviceHardwareDrives>(
                msg => msg.Outcome.IsOk,
                msg =>
                {
                    _log.ReceiveMessageInfo(Name, msg, Sender);

                    // Copies the Ok pairs into a new dictionary before it is handed to the mapper.
                    var isMapped = _digitalTwinMapper.TryMapHardwareDrivesDetails(msg.CorrelationId, _deviceId, msg.Outcome.Ok.ToDictionary(kvp => kvp.Key, kvp => kvp.Value), out var twin);
                    if (!isMapped)
                    {
                        _log.Debug("[{ReceiverName}] No Digital Twin of Hardware Drives", Name);
                        return;
                    }

                    var payload = new PublishChanges(msg.CorrelationId, twin);
                    _mediator.Tell(new Publish(PublishChanges.TOPIC, payload));
                });

            Receive<MappedDeviceNetworkInterfaces>(
                msg => msg.Outcome.IsError,
                msg =>
                {
                    _log.ReceiveMessageInfo(Name, msg, Sender);
                });

            Receive<MappedDeviceNetworkInterfaces>(
                msg => msg.Outcome.IsOk,
                msg =>
                {
                    _log.ReceiveMessageInfo(Name, msg, Sender);

                    // Same pattern as the drives handler: build a dictionary, map, and publish
                    // only on success.
                    var isMapped = _digitalTwinMapper.TryMapNetworkInterfacesDetails(msg.CorrelationId, _deviceId, msg.Outcome.Ok.ToDictionary(kvp => kvp.Key, kvp => kvp.Value), out var twin);
                    if (!isMapped)
                    {
                        _log.Debug("[{ReceiverName}] No Digital Twin of Network Interfaces", Name);
                        return;
                    }

                    var payload = new PublishChanges(msg.CorrelationId, twin);
                    _mediator.Tell(new Publish(PublishChanges.TOPIC, payload));
                });

            // Handled only while Connected. This mapping validates the message content alone and
            // does not use the device id.
            Receive<RebootOperation>(msg =>
            {
                _log.ReceiveMessageInfo(Name, msg, Sender);

                // On failure the mapper supplies an error whose Message is logged. On success its
                // details become the RebootCommand.
                var isMapped = _digitalTwinMapper.TryMapRebootOperation(msg.CorrelationId, msg.Content, out var details, out var error);
                if (!isMapped)
                {
                    _log.Debug("[{ReceiverName}] Bad Reboot Operation > {Reason}", Name, error.Message);
                    return;
                }

                var payload = new RebootCommand(msg.CorrelationId, details);
                _mediator.Tell(new Publish(RebootCommand.TOPIC, payload));
            });
        }

        #endregion

        #region ::: Self :::

        /// <summary>
        /// Used by the constructor and by both CancelProvision handlers. Become replaces the
        /// current handlers rather than stacking them.
        /// </summary>
        private void ResetSelfState()
        {
            _deviceId = string.Empty;

            Become(Disconnected);
        }

        #endregion

        #endregion
    }
}
