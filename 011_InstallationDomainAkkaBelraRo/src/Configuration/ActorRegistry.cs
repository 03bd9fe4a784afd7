/*
 * Creates one BelraRoInstallationDomainMapper actor through the dependency resolver and registers
 * it under its type, returning the registry for chaining.
 */
using System.Diagnostics.CodeAnalysis;
using Akka.Actor;
using Akka.DependencyInjection;
using Akka.Hosting;
using InstallationDomain.Akka.BelraRo.Actors;

namespace InstallationDomain.Akka.BelraRo.Configuration;

[ExcludeFromCodeCoverage]
public static class ActorRegistry
{
    public static IActorRegistry ConfigureActorRegistryInstallationDomainBelraRo(this IActorRegistry registry, ActorSystem system, IDependencyResolver resolver)
    {
        // The actor name is fixed, so a second call on one system fails in ActorOf before
        // TryRegister runs.
        registry.TryRegister<BelraRoInstallationDomainMapper>(system.ActorOf(resolver.Props<BelraRoInstallationDomainMapper>(), nameof(BelraRoInstallationDomainMapper)));

        return registry;
    }
}
