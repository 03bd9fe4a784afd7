/*
 * Creates the CloudConnectorManager actor through the dependency resolver's Props, so its
 * constructor dependencies come from the DI container, and adds it to the actor registry.
 */
using System.Diagnostics.CodeAnalysis;
using Akka.Actor;
using Akka.DependencyInjection;
using Akka.Hosting;
using Ixdalin.CloudConnector.Akka.Actors;

namespace Ixdalin.CloudConnector.Akka.Configurations;

[ExcludeFromCodeCoverage]
public static class ActorRegistry
{
    public static IActorRegistry ConfigureActorRegistryCloudConnectorAkka(
        this IActorRegistry registry, ActorSystem system, IDependencyResolver resolver)
    {
        var cloudConnectorManager =
            system.ActorOf(resolver.Props<CloudConnectorManager>());
        // Passing true replaces any actor already registered under the CloudConnectorManager key.
        registry.TryRegister<CloudConnectorManager>(cloudConnectorManager, true);
        
        return registry;
    }
}
