/*
 * Creates the hash and signature validator actors through the dependency resolver, so their
 * constructors get injected services. It then registers each actor by type in the Akka.Hosting
 * registry, where SecurityManager's required-actor parameters find them.
 */
using Akka.Actor;
using Akka.DependencyInjection;
using Akka.Hosting;
using System.Diagnostics.CodeAnalysis;
using SelreDor.Security.Akka.Features.Hash.Actors;
using SelreDor.Security.Akka.Features.Signature.Actors;

namespace SelreDor.Security.Akka.Configurations
{
    [ExcludeFromCodeCoverage]
    public static class ActorRegistry
    {
        public static IActorRegistry ConfigureActorRegistrySecurity(this IActorRegistry registry, ActorSystem system, IDependencyResolver resolver)
        {
            registry.TryRegister<HashValidator>(
                system.ActorOf(resolver.Props<HashValidator>(), HashValidator.Name));

            registry.TryRegister<SignatureValidator>(
                system.ActorOf(resolver.Props<SignatureValidator>(), SignatureValidator.Name));

            // Returns the same registry so calls can be chained.
            return registry;
        }
    }
}
