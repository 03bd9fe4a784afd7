/*
 * Bridges two sets of messages over the cluster's distributed pub/sub mediator. Request commands
 * from the BelraRo side are republished as the matching DIP commands. DIP result events are turned
 * back into BelraRo result messages, with the correlation id copied from each incoming message to
 * the outgoing one. The actor keeps no state between messages. Topic subscriptions are made in
 * PreStart and withdrawn in PostStop, and each DIP result type gets two handlers, one for an error
 * Outcome and one for an ok Outcome.
 */
using Akka.Actor;
using Akka.Cluster.Tools.PublishSubscribe;
using Akka.Event;
using Ixdalin.BelraRo.Akka.Extensions;
using Ixdalin.BelraRo.Akka.Features.Hardware.DTO;
using Ixdalin.BelraRo.Akka.Features.Hardware.Messages.Commands;
using Ixdalin.BelraRo.Akka.Features.Hardware.Messages.Events;
using Ixdalin.BelraRo.Akka.Features.Software;
using Ixdalin.BelraRo.Akka.Features.Software.DTOs;
using Ixdalin.BelraRo.Akka.Features.Software.Messages.Commands;
using Ixdalin.BelraRo.Akka.Features.Software.Messages.Events;
using Ixdalin.Foundation.Collections.Generic;
using DIP.Akka.Extensions;
using DIP.Akka.Features.GARTEVO.Messages.Events;
using DIP.Akka.Features.Hardware.Messages.Commands;
using DIP.Akka.Features.Hardware.Messages.Events;
using DIP.Akka.Features.Operation.Messages.Events;
using DIP.Akka.Features.VRM.Messages.Events;
using System.Collections.Immutable;

namespace DIP.Akka.BelraRo.Actors
{
    /// <summary>
    /// Holds no per-request state; each handler builds one outgoing message from the incoming one
    /// and publishes it, so handlers can run in any order.
    /// </summary>
    public sealed class BelraRoDIPMapper :
        ReceiveActor
    {
        /// <summary>
        /// Passed as the first argument to every ReceiveMessageInfo call, so log entries from this
        /// actor carry this label.
        /// </summary>
        public const string Name = nameof(BelraRoDIPMapper);

        #region Public - Constructors

        public BelraRoDIPMapper()
        {
            this._log = Logging.GetLogger(Context);
            // All output goes through Publish on this mediator, so whichever actors subscribed to
            // a topic receive the message; nothing is replied to Sender directly.
            this._mediator = DistributedPubSub.Get(Context.System).Mediator;

            // Requests only forward the correlation id; the later DIP result carries it back so
            // the BelraRo reply can be matched to the original request.
            Receive<MapDeviceHardware>(msg =>
            {
                this._log.ReceiveMessageInfo(Name, msg, Sender);
                var command = new Features.Hardware.Messages.Commands.MapDIPHardware(msg.CorrelationId);

                _mediator.Tell(new Publish(Features.Hardware.Messages.Commands.MapDIPHardware.TOPIC, command));
            });

            // Handlers with predicates are tried in registration order; an Outcome that is neither
            // IsError nor IsOk matches neither handler and goes unhandled.
            Receive<Features.Hardware.Messages.Events.MappedDIPHardware>(msg => { return msg.Outcome.IsError; },
                msg =>
                {
                    this._log.ReceiveMessageInfo(Name, msg, Sender);
                    // The DIP error value is passed through unchanged into the BelraRo result.
                    var command = new MappedDeviceHardware(msg.CorrelationId, msg.Outcome.Error);

                    _mediator.Tell(new Publish(MappedDeviceHardware.TOPIC, command));
                }
            );

            Receive<Features.Hardware.Messages.Events.MappedDIPHardware>(msg => { return msg.Outcome.IsOk; },
                msg =>
                {
                    this._log.ReceiveMessageInfo(Name, msg, Sender);
                    var hardware = msg.Outcome.Ok;
                    // Positional field-by-field copy into the BelraRo DTO; the argument order must
                    // match the DeviceHardwareDetails constructor.
                    var mappedHardware = new DeviceHardwareDetails(
                        hardware.Manufacturer,
                        hardware.SerialNumber,
                        hardware.Model,
                        hardware.SystemSKU,
                        hardware.HostName,
                        hardware.Cpu,
                        hardware.Ram,
                        hardware.ChassisType,
                        hardware.FamilyName,
                        hardware.Ctn,
                        hardware.LastBootUpTimeStamp);
                    var command = new MappedDeviceHardware(msg.CorrelationId, mappedHardware);

                    _mediator.Tell(new Publish(MappedDeviceHardware.TOPIC, command));
                }
            );

            // Drive requests follow the same request-to-command pattern as hardware.
            Receive<MapDeviceHardwareDrives>(msg =>
            {
                this._log.ReceiveMessageInfo(Name, msg, Sender);
                var command = new MapDIPHardwareDrives(msg.CorrelationId);

                _mediator.Tell(new Publish(MapDIPHardwareDrives.TOPIC, command));
            });

            Receive<MappedDIPHardwareDrives>(msg => { return msg.Outcome.IsError; },
                msg =>
                {
                    this._log.ReceiveMessageInfo(Name, msg, Sender);
                    var command = new MappedDeviceHardwareDrives(msg.CorrelationId, msg.Outcome.Error);

                    _mediator.Tell(new Publish(MappedDeviceHardwareDrives.TOPIC, command));
                }
            );

            Receive<MappedDIPHardwareDrives>(msg => { return msg.Outcome.IsOk; },
                msg =>
                {
                    this._log.ReceiveMessageInfo(Name, msg, Sender);
                    // Keys are carried over unchanged and only the values are rebuilt as
                    // DeviceHardwareDriveDetails (name, size in GB, volume label); the result is
                    // wrapped read-only before publishing.
                    var drives = msg.Outcome.Ok.ToDictionary(kvp => kvp.Key, kvp => new DeviceHardwareDriveDetails(kvp.Value.Name, kvp.Value.SizeInGB, kvp.Value.VolumeLabel)).AsReadOnly();
                    var command = new MappedDeviceHardwareDrives(msg.CorrelationId, drives);

                    _mediator.Tell(new Publish(MappedDeviceHardwareDrives.TOPIC, command));
                }
            );

            Receive<MapDeviceNetworkInterfaces>(msg =>
            {
                this._log.ReceiveMessageInfo(Name, msg, Sender);
                var command = new MapDIPNetworkInterfaces(msg.CorrelationId);

                _mediator.Tell(new Publish(MapDIPNetworkInterfaces.TOPIC, command));
            });

            // Network-interface errors are forwarded with the DIP error, like hardware and drives.
            Receive<MappedDIPNetworkInterfaces>(msg => { return msg.Outcome.IsError; },
                msg =>
                {
                    this._log.ReceiveMessageInfo(Name, msg, Sender);
                    var command = new MappedDeviceNetworkInterfaces(msg.CorrelationId, msg.Outcome.Error);

                    _mediator.Tell(new Publish(MappedDeviceNetworkInterfaces.TOPIC, command));
                }
            );

            Receive<MappedDIPNetworkInterfaces>(msg => { return msg.Outcome.IsOk; },
                msg =>
                {
                    this._log.ReceiveMessageInfo(Name, msg, Sender);
                    // Same key-preserving conversion as drives; note IPv6 is passed before IPv4 in
                    // the constructor.
                    var networkInterfaces = msg.Outcome.Ok.ToDictionary(kvp => kvp.Key, kvp => new DeviceNetworkInterfaceDetails(kvp.Value.Name, kvp.Value.IPv6, kvp.Value.IPv4, kvp.Value.MAC, kvp.Value.Description)).AsReadOnly();

                    var command = new MappedDeviceNetworkInterfaces(msg.CorrelationId, networkInterfaces);

                    _mediator.Tell(new Publish(MappedDeviceNetworkInterfaces.TOPIC, command));
                }
            );

            Receive<MapDeviceOperationStatus>(msg =>
            {
                this._log.ReceiveMessageInfo(Name, msg, Sender);
                var command = new Features.Operation.Messages.Commands.MapDIPOperationStatus(msg.CorrelationId);

                _mediator.Tell(new Publish(Features.Operation.Messages.Commands.MapDIPOperationStatus.TOPIC, command));
            });

            Receive<Features.Operation.Messages.Events.MappedDIPOperationStatus>(msg => { return msg.Outcome.IsError; },
                msg =>
                {
                    this._log.ReceiveMessageInfo(Name, msg, Sender);
                    // Unlike the other error handlers, the DIP error detail is dropped: a
                    // placeholder status with DeviceType.UNKNOWN, two empty strings and an empty
                    // OS map is published so the requester still gets a reply under the same
                    // correlation id.
                    var command = new MappedDeviceOperationStatus(msg.CorrelationId, DeviceType.UNKNOWN, string.Empty, string.Empty, ImmutableDictionary<string, OperationSystemDetails>.Empty);

                    _mediator.Tell(new Publish(MappedDeviceOperationStatus.TOPIC, command));
                }
            );

            Receive<Features.Operation.Messages.Events.MappedDIPOperationStatus>(msg => { return msg.Outcome.IsOk; },
                msg =>
                {
                    this._log.ReceiveMessageInfo(Name, msg, Sender);
                    // OS entries keep their keys; values become OperationSystemDetails (name,
                    // version, build number, patch level). No AsReadOnly wrapping is applied here.
                    var operationSystems = msg.Outcome.Ok.OperationSystems.ToDictionary(kvp => kvp.Key, kvp => new OperationSystemDetails(kvp.Value.Name, kvp.Value.Version, kvp.Value.BuildNumber, kvp.Value.PatchLevel));

                    // DeviceType.DIP marks a successful mapping, in contrast to UNKNOWN on the
                    // error path; model and operation mode come straight from the DIP result.
                    var command = new MappedDeviceOperationStatus(msg.CorrelationId, DeviceType.DIP, msg.Outcome.Ok.DipModel, msg.Outcome.Ok.OperationMode, operationSystems);

                    _mediator.Tell(new Publish(MappedDeviceOperationStatus.TOPIC, command));
                }
            );

            // A BelraRo package-license request is mapped to a GARTEVO license request.
            Receive<MapPackagesLicenses>(msg =>
            {
                this._log.ReceiveMessageInfo(Name, msg, Sender);
                var command = new Features.GARTEVO.Messages.Commands.MapGARTEVOLicenses(msg.CorrelationId);

                _mediator.Tell(new Publish(Features.GARTEVO.Messages.Commands.MapGARTEVOLicenses.TOPIC, command));
            });

            // License errors are only logged; no MappedPackagesLicenses is published for that
            // correlation id.
            Receive<MappedGARTEVOLicenses>(msg => { return msg.Outcome.IsError; },
                msg =>
                {
                    this._log.ReceiveMessageInfo(Name, msg, Sender);
                }
            );

            Receive<MappedGARTEVOLicenses>(msg => { return msg.Outcome.IsOk; },
                msg =>
                {
                    this._log.ReceiveMessageInfo(Name, msg, Sender);
                    // Each GARTEVO license becomes one PackageLicenseDetails; numeric version
                    // parts are turned into strings, e.g. Major 3 becomes "3".
                    var license = new MappedPackagesLicenses(msg.CorrelationId, msg.Outcome.Ok.Select(license => new PackageLicenseDetails(license.LockingCode, license.ProductFamily, license.ProductSubFamily, license.Manufacturer, license.Model, license.Major.ToString(), license.Minor.ToString(), license.Build.ToString(), license.Revision.ToString())));

                    _mediator.Tell(new Publish(MappedPackagesLicenses.TOPIC, license));
                }
            );

            // A gateway-service availability request is answered by asking DIP for its VRM
            // configuration.
            Receive<MapGatewayServiceAvailable>(msg =>
            {
                this._log.ReceiveMessageInfo(Name, msg, Sender);
                var command = new Features.VRM.Messages.Commands.MapVRMConfiguration(msg.CorrelationId);

                _mediator.Tell(new Publish(Features.VRM.Messages.Commands.MapVRMConfiguration.TOPIC, command));
            });

            // As with licenses, a VRM configuration error is only logged and no availability
            // message is published.
            Receive<MappedVRMConfiguration>(msg => { return msg.Outcome.IsError; },
                msg =>
                {
                    this._log.ReceiveMessageInfo(Name, msg, Sender);
                }
            );

            Receive<MappedVRMConfiguration>(msg => { return msg.Outcome.IsOk; },
                msg =>
                {
                    this._log.ReceiveMessageInfo(Name, msg, Sender);
                    // The service name is fixed to "VRM" and the ok value is passed through as is.
                    var service = new MappedGatewayServiceAvailable(msg.CorrelationId, "VRM", msg.Outcome.Ok);

                    _mediator.Tell(new Publish(MappedGatewayServiceAvailable.TOPIC, service));
                }
            );

            // Reboot is one-way here: the delay in seconds is copied from msg.Command into the DIP
            // command, and no DIP result for it is handled by this actor.
            Receive<RebootCommand>(msg =>
            {
                this._log.ReceiveMessageInfo(Name, msg, Sender);
                var command = new Features.Operation.Messages.Commands.DIPRebootCommand(msg.CorrelationId, msg.Command.SecondsDelay);

                _mediator.Tell(new Publish(Features.Operation.Messages.Commands.DIPRebootCommand.TOPIC, command));
            });
           
        }

        #endregion Public - Constructors

        #region Public - Methods

        /// <summary>
        /// Props factory for spawning this actor; the constructor takes no arguments, so every
        /// instance starts identically.
        /// </summary>
        public static Props CreateProps() => Props.Create(() => new BelraRoDIPMapper());

        #endregion Public - Methods

        #region Protected - Methods

        protected override void PreStart()
        {
            // Subscribing in PreStart means no topic message can reach the actor before its
            // handlers, registered in the constructor, exist.
            _topicsSubscribeBelraRo.ForEach(topic => _mediator.Tell(new Subscribe(topic, Self)));
            _topicsSubscribeDIP.ForEach(topic => _mediator.Tell(new Subscribe(topic, Self)));

            base.PreStart();
        }

        protected override void PostStop()
        {
            // Uses the same two arrays as PreStart, so adding a topic to either array covers both
            // subscribing and unsubscribing.
            _topicsSubscribeBelraRo.ForEach(topic => _mediator.Tell(new Unsubscribe(topic, Self)));
            _topicsSubscribeDIP.ForEach(topic => _mediator.Tell(new Unsubscribe(topic, Self)));

            base.PostStop();
        }

        #endregion Protected - Methods

        #region Private - Fields

        private readonly ILoggingAdapter _log;
        private readonly IActorRef _mediator;
        /// <summary>
        /// Topics of incoming BelraRo requests; every topic listed needs a matching Receive in the
        /// constructor, or its messages go unhandled.
        /// </summary>
        private readonly string[] _topicsSubscribeBelraRo =
        [
            MapDeviceHardware.TOPIC,
            MapDeviceHardwareDrives.TOPIC,
            MapDeviceNetworkInterfaces.TOPIC,
            MapDeviceOperationStatus.TOPIC,
            MapPackagesLicenses.TOPIC,
            RebootCommand.TOPIC,
            MapGatewayServiceAvailable.TOPIC
        ];

        /// <summary>
        /// Topics of DIP result events; each has an error and an ok handler above.
        /// </summary>
        private readonly string[] _topicsSubscribeDIP =
        [
            MappedDIPHardware.TOPIC,
            MappedDIPHardwareDrives.TOPIC,
            MappedDIPNetworkInterfaces.TOPIC,
            MappedDIPOperationStatus.TOPIC,
            MappedGARTEVOLicenses.TOPIC,
            MappedVRMConfiguration.TOPIC
        ];

        #endregion Private - Fields
    }

}
