/*
 * Creates child actors by name for the Ditto mappers and hands the shared converter to the feature
 * mappers that need it. Each call maps an exact class name to that actor's Props and spawns a new
 * child of the given context. Unknown names yield Nobody.Instance rather than throwing, so
 * messages sent to the result are discarded.
 */
using Akka.Actor;

using Ixdalin.Ditto.Akka.Features.DeviceHealth.Actors;
using Ixdalin.Ditto.Akka.Features.GatewayService.Actors;
using Ixdalin.Ditto.Akka.Features.HardwareDrives.Actors;
using Ixdalin.Ditto.Akka.Features.NetworkInterfaces.Actors;
using Ixdalin.Ditto.Akka.Features.SoftwareLicenses.Actors;
using Ixdalin.Ditto.Akka.Features.SoftwareUpdatable.Actors;
using Ixdalin.Ditto.Akka.Features.Thing.Actors;
using Ixdalin.Ditto.Akka.Features.TypePlate.Actors;
using Ixdalin.Ditto.Akka.Services.Contract;


namespace Ixdalin.Ditto.Akka.Services;

public class ActorFactory : IActorFactory
{
    private readonly IDittoConverter _dittoConverter;

    public ActorFactory(IDittoConverter dittoConverter)
    {
        // A null converter is rejected here, so every feature mapper created later receives a
        // non-null one.
        ArgumentNullException.ThrowIfNull(dittoConverter);

        _dittoConverter = dittoConverter;
    }

    public IActorRef CreateActor(string actorName, IUntypedActorContext context)
    {
        // Names are matched with nameof, so callers pass for example "TypePlateFeatureMapper";
        // matching is exact and case-sensitive. Calling twice with the same name creates two
        // separate actors. The two operations mappers are built without the converter.
        return actorName switch
        {
            nameof(HardwareDrivesFeatureMapper)
                => context.ActorOf(HardwareDrivesFeatureMapper.CreateProps(_dittoConverter)),
            nameof(TypePlateFeatureMapper)
                => context.ActorOf(TypePlateFeatureMapper.CreateProps(_dittoConverter)),
            nameof(NetworkInterfacesFeatureMapper)
                => context.ActorOf(NetworkInterfacesFeatureMapper.CreateProps(_dittoConverter)),
            nameof(SoftwareUpdatableFeatureMapper)
                => context.ActorOf(SoftwareUpdatableFeatureMapper.CreateProps(_dittoConverter)),
            nameof(SoftwareLicenseFeatureMapper)
                => context.ActorOf(SoftwareLicenseFeatureMapper.CreateProps(_dittoConverter)),
            nameof(DeviceHealthFeatureMapper)
                => context.ActorOf(DeviceHealthFeatureMapper.CreateProps(_dittoConverter)),
            nameof(GatewayServiceFeatureMapper)
                => context.ActorOf(GatewayServiceFeatureMapper.CreateProps(_dittoConverter)),
            nameof(SoftwareUpdatableOperationsMapper)
                => context.ActorOf(SoftwareUpdatableOperationsMapper.CreateProps()),
            nameof(ThingOperationsMapper)
                => context.ActorOf(ThingOperationsMapper.CreateProps()),
            _ => Nobody.Instance
        };
    }
}
