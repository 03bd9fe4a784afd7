/*
 * Reads the operating system details once and publishes them on the component bus. The constructor
 * resolves the mapper actor, sends it a mapping request and listens for the reply. A failed reply
 * triggers the same request again. A successful one is converted, published, and then the actor
 * stops itself. Start returns the reference without registering it anywhere.
 */
using Akka.Actor;
using Akka.DependencyInjection;
using Akka.Hosting;
using Ixdalin.Foundation;
using Ixdalin.SelreDor.SDK.Features.OperatingSystem;
using SelreDor.UI.Components.Messaging;

namespace SelreDor.UI.About.Actors;

internal sealed class OperatingSystemActor : ReceiveActor
{
    private readonly IActorRef _mapper;
    private readonly IComponentBus _bus;

    private readonly MapDeviceOperatingSystem _mapMessage = new(
        Guid.NewGuid(),
        TimeSpan.FromSeconds(20));
    public OperatingSystemActor(
       IRequiredActor<OperatingSystemMapper> mapper,
       IComponentBus bus)
    {
        _bus = bus.ThrowIfNull();
        // Blocks the constructor until the mapper reference is available, because the request is
        // sent right after.
        _mapper = mapper.ThrowIfNull().GetAsync().GetAwaiter().GetResult();

        _mapper.Tell(_mapMessage);

        Receive<DeviceOperatingSystemMapped>(Handle);
    }

    public static IActorRef Start(
        ActorSystem actorSystem)
    {
        var actor = actorSystem.ActorOf(DependencyResolver.For(actorSystem).Props<OperatingSystemActor>());

        return actor;
    }

    private void Handle(DeviceOperatingSystemMapped mapped)
    {
        if (mapped.Outcome.IsError is true)
        {
            _mapper.Tell(_mapMessage);
            return;
        }

        _bus.Publish((OperatingSystemDetailsObtained)mapped);

        // The details are only needed once, so the actor stops after the first successful publish.
        Context.Stop(Self);
    }
}
