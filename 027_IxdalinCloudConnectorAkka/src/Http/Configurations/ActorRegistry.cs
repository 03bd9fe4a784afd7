/*
 * Creates the Windows service watcher actor through the dependency resolver and registers it, then
 * applies the shared ConfigureActorRegistryCloudConnectorAkka registrations and returns the same
 * registry for chaining.
 */
using Akka.Actor;
using Akka.DependencyInjection;
using Akka.Hosting;
using Ixdalin.CloudConnector.Akka.WindowsPlatform.Actors;
using System.Diagnostics.CodeAnalysis;
using static Ixdalin.CloudConnector.Akka.Configurations.ActorRegistry;

namespace Ixdalin.CloudConnector.Akka.Http.Configurations;

[ExcludeFromCodeCoverage]
public static class ActorRegistry
{
    public static IActorRegistry ConfigureActorRegistryCloudConnectorAkkaWindowsPlatform(this IActorRegistry registry, ActorSystem system, IDependencyResolver resolver)
    {
        // ActorOf runs before TryRegister, so the actor is started even when its key is already
        // registered.
        registry.TryRegister<CloudConnectorWatcher>(system.ActorOf(resolver.Props<CloudConnectorWatcher>(), CloudConnectorWatcher.Name));

        registry.ConfigureActorRegistryCloudConnectorAkka(system, resolver);

        return registry;
    }
}
