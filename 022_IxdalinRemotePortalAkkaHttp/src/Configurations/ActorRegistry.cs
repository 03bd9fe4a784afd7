/*
 * Creates the mapper as a top-level actor named RemotePortalHTTPMapper.Name through the DI
 * resolver, so its factory dependency is injected. It then passes the same registry to the base
 * RemotePortal registration and returns it for chaining.
 */
using Akka.Actor;
using Akka.DependencyInjection;
using Akka.Hosting;
using Ixdalin.RemotePortal.Akka.Http.Actors;
using System.Diagnostics.CodeAnalysis;

namespace Ixdalin.RemotePortal.Akka.Http.Configurations
{
    [ExcludeFromCodeCoverage]
    public static class ActorRegistry
    {
        public static IActorRegistry ConfigureActorRegistryRemotePortalAkkaHttp(
            this IActorRegistry registry,
            ActorSystem system,
            IDependencyResolver resolver)
        {
            registry.TryRegister<RemotePortalHTTPMapper>(system.ActorOf(resolver.Props<RemotePortalHTTPMapper>(), RemotePortalHTTPMapper.Name));

            // Add base actors...
            Ixdalin.RemotePortal.Akka.Configurations.ActorRegistry.ConfigureActorRegistryRemotePortalAkka(registry, system, resolver);

            return registry;
        }
    }
}
