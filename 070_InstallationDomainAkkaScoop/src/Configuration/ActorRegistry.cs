/*
 * Extends an actor registry: the shared Scoop setup runs first, then a single
 * ScoopInstallationDomainMapper actor is created from dependency-injected props, registered by its
 * type, and the same registry is returned for chaining.
 */
namespace InstallationDomain.Akka.Scoop.Configuration;

using System.Diagnostics.CodeAnalysis;

using global::Akka.Actor;
using global::Akka.DependencyInjection;
using global::Akka.Hosting;

using InstallationDomain.Akka.Scoop.Actors;

/// <summary>
/// Actor Registry
/// </summary>
[ExcludeFromCodeCoverage]
public static class ActorRegistry
{
    public static IActorRegistry ConfigureActorRegistryInstallationDomainScoop(this IActorRegistry registry, ActorSystem system, IDependencyResolver resolver)
    {
        Ixdalin.Scoop.Akka.Configurations.ActorRegistry.ConfigureActorRegistryScoop(registry, system, resolver);

        // The actor name must be unique among this system's top-level actors, so a second call
        // with the same system would fail here.
        IActorRef actorRef = system.ActorOf(resolver.Props<ScoopInstallationDomainMapper>(), "ScoopInstallationDomainMapper");
        registry.TryRegister<ScoopInstallationDomainMapper>(actorRef);

        return registry;
    }
}
