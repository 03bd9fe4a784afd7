/*
 * Starts a DittoProvider actor named DigitalTwinInfo through the DI resolver at startup and stores
 * its reference in the actor registry under the DittoProvider type.
 */
namespace Ixdalin.Ditto.Akka.Configurations;
using System.Diagnostics.CodeAnalysis;
using global::Akka.Actor;
using global::Akka.DependencyInjection;
using global::Akka.Hosting;
using Ixdalin.Ditto.Akka.Actors;

[ExcludeFromCodeCoverage]
public static class ActorRegistry
{
    public static IActorRegistry ConfigureActorRegistryDitto(this IActorRegistry registry,
                                                             ActorSystem system,
                                                             IDependencyResolver resolver)
    {
        var digitalTwinInformationActor = system.ActorOf(resolver.Props<DittoProvider>(), "DigitalTwinInfo");
        // TryRegister leaves an existing entry for this key in place; returning the registry lets
        // setup calls chain.
        registry.TryRegister<DittoProvider>(digitalTwinInformationActor);
        return registry;
    }
}
