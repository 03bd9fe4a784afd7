/*
 * Routes mapping requests to feature-specific mapper actors. Each MapToDitto or MapFromDitto
 * message is logged, and its concrete type is matched to a mapper class name. The injected
 * IActorFactory is then asked for an actor under that name within this actor's context, and the
 * message is forwarded to it. Because the message is forwarded, the original sender is kept, so
 * the mapper's reply goes straight back to whoever sent the request rather than to this provider.
 * Requests going to Ditto and requests coming from Ditto use separate lookup tables.
 */
using Akka.Actor;
using Akka.Event;
using Ixdalin.Ditto.Akka.Extensions;
using Ixdalin.Ditto.Akka.Features.DeviceHealth.Messages.Commands;
using Ixdalin.Ditto.Akka.Features.GatewayService.Messages.Commands;
using Ixdalin.Ditto.Akka.Features.HardwareDrives.Messages.Commands;
using Ixdalin.Ditto.Akka.Features.NetworkInterfaces.Messages.Commands;
using Ixdalin.Ditto.Akka.Features.SoftwareLicenses.Messages.Commands;
using Ixdalin.Ditto.Akka.Features.SoftwareUpdatable.Messages.Commands;
using Ixdalin.Ditto.Akka.Features.Thing.Messages.Commands;
using Ixdalin.Ditto.Akka.Features.TypePlate.Messages.Commands;
using Ixdalin.Ditto.Akka.Messages.Commands.Contract;
using Ixdalin.Ditto.Akka.Services.Contract;

namespace Ixdalin.Ditto.Akka.Actors
{
    public sealed class DittoProvider : ReceiveActor
    {
        /// <summary>
        /// Used as the actor label in every receive log line.
        /// </summary>
        public const string Name = "DigitalTwinInfo";

        private readonly ILoggingAdapter _log;
        private readonly IActorFactory _actorFactory;

        public DittoProvider(IActorFactory actorFactory)
        {
            // Fails before any handler is registered, so an instance never exists without a
            // factory.
            ArgumentNullException.ThrowIfNull(actorFactory);

            _actorFactory = actorFactory;
            _log = Context.GetLogger();

            // Only MapToDitto and MapFromDitto (and their subtypes) have handlers; any other
            // message goes to Akka's unhandled path.
            Receive<MapToDitto>(msg =>
            {
                _log.ReceiveMessageInfo(Name, msg, Sender);

                var Actor = GetMapperToDitto(msg);

                // The factory is queried for every message; the returned reference is not stored
                // here.
                var MapActor = _actorFactory.CreateActor(Actor, Context);
                // Forward rather than Tell keeps Sender as the original requester, so the mapper
                // answers the caller directly.
                MapActor.Forward(msg);
            });

            Receive<MapFromDitto>(msg =>
            {
                _log.ReceiveMessageInfo(Name, msg, Sender);

                var Actor = GetMapperFromDitto(msg);

                var MapActor = _actorFactory.CreateActor(Actor, Context);
                MapActor.Forward(msg);
            });
        }

        /// <summary>
        /// Maps the message's runtime type to a mapper class name through nameof, which yields only
        /// the simple name; for example, MapTypePlateFeature gives "TypePlateFeatureMapper".
        /// Several property-level messages share one feature mapper. Unmatched types give an empty
        /// string, which is handed to the factory unchanged.
        /// </summary>
        private static string GetMapperToDitto(MapToDitto msg)
        {
            var MapActor = string.Empty;

            switch (msg)
            {
                case MapHardwareDrivesFeature:
                    MapActor = nameof(Features.HardwareDrives.Actors.HardwareDrivesFeatureMapper);
                    break;

                case MapTypePlateFeature:
                    MapActor = nameof(Features.TypePlate.Actors.TypePlateFeatureMapper);
                    break;

                case MapNetworkInterfaceFeature:
                    MapActor = nameof(Features.NetworkInterfaces.Actors.NetworkInterfacesFeatureMapper);
                    break;

                // All four SoftwareUpdatable messages, at feature and property level, are handled
                // by the same mapper.
                case MapSoftwareUpdatableFeature:
                case MapSoftwareUpdatableInstalledDependenciesProperty:
                case MapSoftwareUpdatableLastOperationProperty:
                case MapSoftwareUpdatableLastFailedOperationProperty:
                    MapActor = nameof(Features.SoftwareUpdatable.Actors.SoftwareUpdatableFeatureMapper);
                    break;
                case MapDeviceHealthFeature:
                case MapDeviceHealthActiveSensorsProperty:
                case MapDeviceHealthActiveSensorProperty:
                case MapDeviceHealthStateProperty:
                case MapDeviceHealthLastPingProperty:
                    MapActor = nameof(Features.DeviceHealth.Actors.DeviceHealthFeatureMapper);
                    break;

                case MapSoftwareLicenseFeature:
                    MapActor = nameof(Features.SoftwareLicenses.Actors.SoftwareLicenseFeatureMapper);
                    break;

                case MapGatewayServiceFeature:
                    MapActor = nameof(Features.GatewayService.Actors.GatewayServiceFeatureMapper);
                    break;

                default:
                    MapActor = string.Empty;
                    break;
            }

            return MapActor;
        }

        /// <summary>
        /// Same lookup for incoming Ditto operations: a software update operation or a reboot. Any
        /// other type yields an empty string.
        /// </summary>
        private static string GetMapperFromDitto(MapFromDitto msg)
        {
            var MapActor = string.Empty;

            switch (msg)
            {
                case MapSoftwareUpdatableOperation:
                    MapActor = nameof(Features.SoftwareUpdatable.Actors.SoftwareUpdatableOperationsMapper);
                    break;
                case MapRebootOperation:
                    MapActor = nameof(Features.Thing.Actors.ThingOperationsMapper);
                    break;

                default:
                    MapActor = string.Empty;
                    break;
            }

            return MapActor;
        }

        /// <summary>
        /// Props for spawning this actor; Akka passes the factory to the constructor when it
        /// creates the instance.
        /// </summary>
        public static Props CreateProps(IActorFactory actorFactory) => Props.Create<DittoProvider>(actorFactory);
    }
}
