/*
 * Creates feature-mapping child actors by name. Each of five recognised names pairs the shared
 * Ditto service with one feature service and spawns the actor under the caller's context. The
 * services arrive through the constructor and are held for the factory's lifetime, so every actor
 * it creates receives the same instances. The unqualified CreateProps call is resolved among the
 * statically imported actor classes by its argument types, which decides whose Props are built.
 */
using Akka.Actor;
using Ixdalin.Ditto.Akka.Services.Contract;
using static Ixdalin.Ditto.Akka.Actors.DeviceHealthFeatureMapActor;
using static Ixdalin.Ditto.Akka.Actors.HardwareDrivesFeatureMapActor;
using static Ixdalin.Ditto.Akka.Actors.NetworkInterfacesFeatureMapActor;
using static Ixdalin.Ditto.Akka.Actors.SoftwareUpdatableFeatureMapActor;
using static Ixdalin.Ditto.Akka.Actors.TypePlateFeatureMapActor;

namespace Ixdalin.Ditto.Akka
{
    public class DittoActorFactory : IDittoActorFactory
    {
        private readonly IDittoService _dittoService;
        private readonly IHardwareDrivesFeatureService _hardwareDriveFeatureService;
        private readonly ITypePlateFeatureService _typePlateFeatureService;
        private readonly INetworkInterfacesFeatureService _networkInterfacesFeatureService;
        private readonly ISoftwareUpdatableFeatureService _softwareUpdatableFeatureService;
        private readonly IDeviceHealthFeatureService _deviceHealthFeatureService;

        /// <summary>
        /// Stores each injected service as given, without checks.
        /// </summary>
        public DittoActorFactory(
            IDittoService dittoService,
            IHardwareDrivesFeatureService hardwareDriveFeatureService,
            ITypePlateFeatureService typePlateFeatureService,
            INetworkInterfacesFeatureService networkInterfacesFeatureService,
            ISoftwareUpdatableFeatureService softwareUpdatableFeatureService,
            IDeviceHealthFeatureService deviceHealthFeatureService)
        {
            _dittoService = dittoService;
            _hardwareDriveFeatureService = hardwareDriveFeatureService;
            _typePlateFeatureService = typePlateFeatureService;
            _networkInterfacesFeatureService = networkInterfacesFeatureService;
            _softwareUpdatableFeatureService = softwareUpdatableFeatureService;
            _deviceHealthFeatureService = deviceHealthFeatureService;
        }
        /// <summary>
        /// Matching is an exact, case-sensitive string comparison against the actor class names.
        /// The new actor becomes a child of the supplied context. Because ActorOf gets no name,
        /// Akka generates one, so repeated calls create separate actors rather than colliding.
        /// </summary>
        public IActorRef CreateActor(string ActorName, IUntypedActorContext Context)
        {
            switch (ActorName)
            {
                case "HardwareDrivesFeatureMapActor":
                    return CreateHardwareDrivesFeatureMapActor(Context);

                case "TypePlateFeatureMapActor":
                    return CreateTypePlateFeatureMapActor(Context);

                case "NetworkInterfacesFeatureMapActor":
                    return CreateNetworkInterfacesFeatureMapActor(Context);

                case "SoftwareUpdatableFeatureMapActor":
                    return CreateSoftwareUpdatableFeatureMapActor(Context);

                case "DeviceHealthFeatureMapActor":
                    return CreateDeviceHealthFeatureMapActor(Context);

                // An unrecognised name returns Nobody.Instance, which is a non-null reference but
                // not a live actor. Callers must compare against it rather than test for null.
                default:
                    return Nobody.Instance;
            }
        }
        /// <summary>
        /// The five helpers differ only in the feature service they pass. The Ditto service
        /// argument is the same in each one.
        /// </summary>
        private IActorRef CreateHardwareDrivesFeatureMapActor(IUntypedActorContext context)
        {
            return context.ActorOf(
                    CreateProps(_dittoService, _hardwareDriveFeatureService));
        }
        private IActorRef CreateTypePlateFeatureMapActor(IUntypedActorContext context)
        {
            return context.ActorOf(
                    CreateProps(_dittoService, _typePlateFeatureService));
        }
        private IActorRef CreateNetworkInterfacesFeatureMapActor(IUntypedActorContext context)
        {
            return context.ActorOf(
                    CreateProps(_dittoService, _networkInterfacesFeatureService));
        }
        private IActorRef CreateSoftwareUpdatableFeatureMapActor(IUntypedActorContext context)
        {
            return context.ActorOf(
                    CreateProps(_dittoService, _softwareUpdatableFeatureService));
        }
        private IActorRef CreateDeviceHealthFeatureMapActor(IUntypedActorContext context)
        {
            return context.ActorOf(
                CreateProps(_dittoService, _deviceHealthFeatureService));
        }
    }
}
