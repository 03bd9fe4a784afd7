/*
 * Starts the top-level manager and provisioner actors and registers each in the Akka.Hosting actor
 * registry under its own type, so other code can look it up by type. Each method builds Props
 * through the dependency resolver, so actor constructor dependencies come from the service
 * container. It then creates the actor under its class name and returns the registry for chaining.
 */
using System.Diagnostics.CodeAnalysis;
using Akka.Actor;
using Akka.DependencyInjection;
using Akka.Hosting;
using Ixdalin.BelraRo.Akka.Features.Hardware.Actors;
using Ixdalin.BelraRo.Akka.Features.Health.Actors;
using Ixdalin.BelraRo.Akka.Features.Provisioning.Actors;
using Ixdalin.BelraRo.Akka.Features.Software.Actors;

namespace Ixdalin.BelraRo.Akka.Configuration;

[ExcludeFromCodeCoverage]
public static class ActorRegistry
{
    public static IActorRegistry ConfigureActorRegistryBelraRoHardware(this IActorRegistry registry,
        ActorSystem system, IDependencyResolver resolver)
    {
        // The actor name is the class name, and ActorOf rejects a duplicate top-level name, so
        // each method can run only once per actor system.
        registry.TryRegister<HardwareManager>(system.ActorOf(resolver.Props<HardwareManager>(), nameof(HardwareManager)));

        return registry;
    }

    public static IActorRegistry ConfigureActorRegistryBelraRoSoftware(this IActorRegistry registry,
        ActorSystem system, IDependencyResolver resolver)
    {
        registry.TryRegister<SoftwareManager>(system.ActorOf(resolver.Props<SoftwareManager>(), nameof(SoftwareManager)));

        return registry;
    }

    public static IActorRegistry ConfigureActorRegistryBelraRoHealth(this IActorRegistry registry,
        ActorSystem system, IDependencyResolver resolver)
    {
        registry.TryRegister<HealthManager>(system.ActorOf(resolver.Props<HealthManager>(), nameof(HealthManager)));

        return registry;
    }

    public static IActorRegistry ConfigureActorRegistryProvision(this IActorRegistry registry, ActorSystem system,
        IDependencyResolver resolver)
    {
        // The true argument lets Provisioner overwrite an existing entry; the other methods keep
        // any earlier registration and ignore the TryRegister result.
        registry.TryRegister<Provisioner>(
            system.ActorOf(resolver.Props<Provisioner>(), nameof(Provisioner)),
            true
        );

        return registry;
    }
}
