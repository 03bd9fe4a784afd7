/*
 * Creates the top-level Platform actor, named PlatformInfo, from resolver Props so its
 * IActorFactory comes from the service container. It then registers the actor under the Platform
 * type.
 */
using System.Diagnostics.CodeAnalysis;
using Akka.Actor;
using Akka.DependencyInjection;
using Akka.Hosting;
using Ixdalin.WindowsPlatform.Akka.Actors;

namespace Ixdalin.WindowsPlatform.Akka.Configurations;

[ExcludeFromCodeCoverage]
public static class ActorRegistry
{
    public static IActorRegistry ConfigureActorRegistryWindowsPlatform(this IActorRegistry registry,
        ActorSystem system,
        IDependencyResolver resolver)
    {
        registry.TryRegister<Platform>(system.ActorOf(resolver.Props<Platform>(), Platform.Name));
        return registry;
    }
}
