/*
 * Routes feature-mapping requests to short-lived worker actors and passes each worker's result
 * back to whoever asked. A Map message is matched by its type name to a worker actor name, and a
 * worker is created through the injected factory. The sender and the worker are stored under the
 * message's RequestorId, and the message is forwarded to the worker. When the worker's Mapped
 * reply arrives with the same RequestorId, it is passed to the stored sender, the worker is
 * stopped and the entry is removed. The pending-request dictionary is the only shared state; Akka
 * handles one message at a time, so it needs no locking.
 */
using Akka.Actor;
using Akka.Logger.Serilog;
using Ixdalin.Foundation;
using Ixdalin.Foundation.Akka.LogHandler;
using Ixdalin.Ditto.Akka.Messages.Commands;
using Ixdalin.Ditto.Akka.Messages.Events;
using System;
using System.Collections.Generic;
using Ixdalin.Foundation.Akka;

namespace Ixdalin.Ditto.Akka.Actors
{
    public class DittoMapActor : ReceiveActor
    {
        /// <summary>
        /// Used as the source name for this actor's log entries.
        /// </summary>
        public const string Name = "DigitalTwinInfo";

        private readonly ILogging _log;
        private readonly IDittoActorFactory _actorFactory;

        /// <summary>
        /// Pairs the actor that sent a Map request with the worker created for it, so one lookup
        /// can route the reply and stop the worker.
        /// </summary>
        private record InvolvedActors(IActorRef Requestor, IActorRef Worker);

        /// <summary>
        /// Pending requests keyed by RequestorId; an entry lives from the Map message until the
        /// matching Mapped reply. Two in-flight requests cannot share a RequestorId, because Add in
        /// HandleMapFeature throws on a duplicate key.
        /// </summary>
        private IDictionary<Guid, InvolvedActors> _mapOperations = new Dictionary<Guid, InvolvedActors>();

        public DittoMapActor(IDittoActorFactory actorFactory)
        {
            _actorFactory = actorFactory.ThrowIfNull(nameof(actorFactory));

            _log = new Logging(Name, Context.GetLogger<SerilogLoggingAdapter>());
            // Installs the Ready handlers as the actor's behavior; without this call no Map or
            // Mapped message would be matched.
            Become(Ready);
        }

        public static Props CreateProps(IDittoActorFactory actorFactory) => Props.Create<DittoMapActor>(actorFactory);

        /// <summary>
        /// Does not call the base implementation, so an unmatched message is only logged at debug
        /// level with its type name.
        /// </summary>
        protected override void Unhandled(object message) => _log.Debug(message.GetType().Name, "Message Unhandle");

        protected override void PreStart()
        {
            _log.Debug("Started.");

            base.PreStart();
        }

        protected override void PostStop()
        {
            _log.Debug("Stopped.");

            base.PostStop();
        }

        private void Ready()
        {
            // Every Map/Mapped pair below follows one pattern: the Map handler passes its own type
            // name so GetProperActorName can pick the worker, and the Mapped handler needs only
            // the RequestorId to find the pending entry.
            Receive<MapHardwareDrivesFeature>(msg =>
            {
                // This constant must equal a case in GetProperActorName; a Map message with no
                // matching case gets string.Empty as the worker name.
                const string MsgType = nameof(MapHardwareDrivesFeature);

                _log.Info(MsgType, $"Requestor: {msg.RequestorId}");
                HandleMapFeature(msg.RequestorId, MsgType, msg);
            });

            Receive<MappedHardwareDrivesFeature>(msg =>
            {
                _log.Info(nameof(MappedHardwareDrivesFeature), $"Requestor: {msg.RequestorId}");
                HandleMappedFeature(msg.RequestorId, msg);
            });

            Receive<MapTypePlateFeature>(msg =>
            {
                const string MsgType = nameof(MapTypePlateFeature);

                _log.Info(MsgType, $"Requestor: {msg.RequestorId}");
                HandleMapFeature(msg.RequestorId, MsgType, msg);
            });

            Receive<MappedTypePlateFeature>(msg =>
            {
                _log.Info(nameof(MappedTypePlateFeature), $"Requestor: {msg.RequestorId}");
                HandleMappedFeature(msg.RequestorId, msg);
            });

            Receive<MapNetworkInterfaceFeature>(msg =>
            {
                const string MsgType = nameof(MapNetworkInterfaceFeature);

                _log.Info(MsgType, $"Requestor: {msg.RequestorId}");
                HandleMapFeature(msg.RequestorId, MsgType, msg);
            });

            Receive<MappedNetworkInterfaceFeature>(msg =>
            {
                _log.Info(nameof(MappedNetworkInterfaceFeature), $"Requestor: {msg.RequestorId}");
                HandleMappedFeature(msg.RequestorId, msg);
            });

            Receive<MapSoftwareUpdatableFeature>(msg =>
            {
                const string MsgType = nameof(MapSoftwareUpdatableFeature);

                _log.Info(MsgType, $"Requestor: {msg.RequestorId}");
                HandleMapFeature(msg.RequestorId, MsgType, msg);
            });

            Receive<MappedSoftwareUpdatableFeature>(msg =>
            {
                _log.Info(nameof(MappedSoftwareUpdatableFeature), $"Requestor: {msg.RequestorId}");
                HandleMappedFeature(msg.RequestorId, msg);
            });

            // Property-level requests share the worker of their feature; this one resolves to
            // SoftwareUpdatableFeatureMapActor.Name, the same name as MapSoftwareUpdatableFeature.
            Receive<MapSoftwareUpdatableInstalledDependenciesProperty>(msg =>
            {
                const string MsgType = nameof(MapSoftwareUpdatableInstalledDependenciesProperty);

                _log.Info(MsgType, $"Requestor: {msg.RequestorId}");
                HandleMapFeature(msg.RequestorId, MsgType, msg);
            });

            Receive<MappedSoftwareUpdatableInstalledDependenciesProperty>(msg =>
            {
                _log.Info(nameof(MappedSoftwareUpdatableInstalledDependenciesProperty), $"Requestor: {msg.RequestorId}");
                HandleMappedFeature(msg.RequestorId, msg);
            });

            Receive<MapSoftwareUpdatableLastOperationProperty>(msg =>
            {
                const string MsgType = nameof(MapSoftwareUpdatableLastOperationProperty);

                _log.Info(MsgType, $"Requestor: {msg.RequestorId}");
                HandleMapFeature(msg.RequestorId, MsgType, msg);
            });

            Receive<MappedSoftwareUpdatableLastOperationProperty>(msg =>
            {
                _log.Info(nameof(MappedSoftwareUpdatableLastOperationProperty), $"Requestor: {msg.RequestorId}");
                HandleMappedFeature(msg.RequestorId, msg);
            });

            Receive<MapSoftwareUpdatableLastFailedOperationProperty>(msg =>
            {
                const string MsgType = nameof(MapSoftwareUpdatableLastFailedOperationProperty);

                _log.Info(MsgType, $"Requestor: {msg.RequestorId}");
                HandleMapFeature(msg.RequestorId, MsgType, msg);
            });

            Receive<MappedSoftwareUpdatableLastFailedOperationProperty>(msg =>
            {
                _log.Info(nameof(MappedSoftwareUpdatableLastFailedOperationProperty), $"Requestor: {msg.RequestorId}");
                HandleMappedFeature(msg.RequestorId, msg);
            });

            Receive<MapSoftwareUpdatableOperationInfo>(msg =>
            {
                const string MsgType = nameof(MapSoftwareUpdatableOperationInfo);

                _log.Info(MsgType, $"Requestor: {msg.RequestorId}");
                HandleMapFeature(msg.RequestorId, MsgType, msg);
            });

            Receive<MappedSoftwareUpdatableOperationInfo>(msg =>
            {
                _log.Info(nameof(MappedSoftwareUpdatableOperationInfo), $"Requestor: {msg.RequestorId}");
                HandleMappedFeature(msg.RequestorId, msg);
            });

            Receive<MapDeviceHealthFeature>(msg =>
            {
                const string MsgType = nameof(MapDeviceHealthFeature);

                _log.Info(MsgType, $"Requestor: {msg.RequestorId}");
                HandleMapFeature(msg.RequestorId, MsgType, msg);
            });

            Receive<MappedDeviceHealthFeature>(msg =>
            {
                _log.Info(nameof(MappedDeviceHealthFeature), $"Requestor: {msg.RequestorId}");
                HandleMappedFeature(msg.RequestorId, msg);
            });

            Receive<MapDeviceHealthActiveSensorProperty>(msg =>
            {
                const string MsgType = nameof(MapDeviceHealthActiveSensorProperty);

                _log.Info(MsgType, $"Requestor: {msg.RequestorId}");
                HandleMapFeature(msg.RequestorId, MsgType, msg);
            });

            Receive<MappedDeviceHealthActiveSensorProperty>(msg =>
            {
                _log.Info(nameof(MappedDeviceHealthActiveSensorProperty), $"Requestor: {msg.RequestorId}");
                HandleMappedFeature(msg.RequestorId, msg);
            });

            Receive<MapDeviceHealthStateProperty>(msg =>
            {
                const string MsgType = nameof(MapDeviceHealthStateProperty);

                _log.Info(MsgType, $"Requestor: {msg.RequestorId}");
                HandleMapFeature(msg.RequestorId, MsgType, msg);
            });

            Receive<MappedDeviceHealthStateProperty>(msg =>
            {
                _log.Info(nameof(MappedDeviceHealthStateProperty), $"Requestor: {msg.RequestorId}");
                HandleMappedFeature(msg.RequestorId, msg);
            });

            Receive<MapDeviceHealthLastPingProperty>(msg =>
            {
                const string MsgType = nameof(MapDeviceHealthLastPingProperty);

                _log.Info(MsgType, $"Requestor: {msg.RequestorId}");
                HandleMapFeature(msg.RequestorId, MsgType, msg);
            });

            Receive<MappedDeviceHealthLastPingProperty>(msg =>
            {
                _log.Info(nameof(MappedDeviceHealthLastPingProperty), $"Requestor: {msg.RequestorId}");
                HandleMappedFeature(msg.RequestorId, msg);
            });
        }

        /// <summary>
        /// Starts one mapping. A new worker is created for each request rather than reused, and
        /// HandleMappedFeature stops it once the reply is relayed.
        /// </summary>
        private void HandleMapFeature<T>(Guid requestor, string msgType, T msg)
        {
            var actorName = GetProperActorName(msgType);

            var workerActor = _actorFactory.CreateActor(actorName, Context);

            // Sender is captured now because it refers to the Map message's sender only while this
            // message is being handled; when the Mapped reply arrives, Sender is the worker.
            _mapOperations.Add(requestor, new(Sender, workerActor));

            // Tell inside an actor uses this actor as the implicit sender, so the worker's
            // Sender.Tell reply comes back here as a Mapped message.
            workerActor.Tell(msg);
        }

        /// <summary>
        /// Completes a mapping. A Mapped message whose RequestorId has no pending entry, such as a
        /// late or repeated reply, is dropped after the handler's Info log line.
        /// </summary>
        private void HandleMappedFeature<T>(Guid requestor, T msg)
        {
            if (_mapOperations.TryGetValue(requestor, out var operation))
            {
                // The Mapped message is forwarded unchanged, so a reply carrying a payload and one
                // carrying an exception reach the requestor the same way.
                operation.Requestor.Tell(msg);
                // Stopping the worker and removing the entry after each reply keeps the dictionary
                // from growing and ends the worker made for this request.
                Context.Stop(operation.Worker);
                _mapOperations.Remove(requestor);
            }
        }

        /// <summary>
        /// Maps a Map message type name to the Name constant of the worker that handles it. Several
        /// SoftwareUpdatable and DeviceHealth messages share one worker; for example
        /// nameof(MapDeviceHealthLastPingProperty) yields DeviceHealthFeatureMapActor.Name. Any
        /// other string yields string.Empty.
        /// </summary>
        private string GetProperActorName(string msgType) => msgType switch
        {
            nameof(MapHardwareDrivesFeature) => HardwareDrivesFeatureMapActor.Name,
            nameof(MapTypePlateFeature) => TypePlateFeatureMapActor.Name,
            nameof(MapNetworkInterfaceFeature) => NetworkInterfacesFeatureMapActor.Name,
            nameof(MapSoftwareUpdatableFeature) => SoftwareUpdatableFeatureMapActor.Name,
            nameof(MapSoftwareUpdatableInstalledDependenciesProperty) => SoftwareUpdatableFeatureMapActor.Name,
            nameof(MapSoftwareUpdatableLastOperationProperty) => SoftwareUpdatableFeatureMapActor.Name,
            nameof(MapSoftwareUpdatableLastFailedOperationProperty) => SoftwareUpdatableFeatureMapActor.Name,
            nameof(MapSoftwareUpdatableOperationInfo) => SoftwareUpdatableFeatureMapActor.Name,
            nameof(MapDeviceHealthFeature) => DeviceHealthFeatureMapActor.Name,
            nameof(MapDeviceHealthActiveSensorProperty) => DeviceHealthFeatureMapActor.Name,
            nameof(MapDeviceHealthStateProperty) => DeviceHealthFeatureMapActor.Name,
            nameof(MapDeviceHealthLastPingProperty) => DeviceHealthFeatureMapActor.Name,
            _ => string.Empty
        };
    }
}
