/*
 * Creates the ServiceBusInstallationDomainMapper actor with props from the dependency resolver and
 * records it in the Akka.Hosting actor registry, returning the registry for chaining.
 */
namespace InstallationDomain.Akka.ServiceBus.Configuration;

using System.Diagnostics.CodeAnalysis;
using global::Akka.Actor;
using global::Akka.DependencyInjection;
using global::Akka.Hosting;
using InstallationDomain.Akka.ServiceBus.Actors;

[ExcludeFromCodeCoverage]
public static class ActorRegistry
{
    public static IActorRegistry ConfigureActorRegistryInstallationDomainServiceBus(this IActorRegistry registry, ActorSystem system, IDependencyResolver resolver)
    {
        // The actor is named after its type, so calling this twice on one actor system fails on
        // the duplicate name.
        registry.TryRegister<ServiceBusInstallationDomainMapper>(system.ActorOf(resolver.Props<ServiceBusInstallationDomainMapper>(), nameof(ServiceBusInstallationDomainMapper)));

        return registry;
    }
}
