/*
 * Registers the Windows storage actor and the Windows security manager in the actor registry,
 * after the platform-neutral security setup has run on the same registry, system and resolver. It
 * returns the registry it was given, so calls can chain.
 */
using Akka.Actor;
using Akka.DependencyInjection;
using Akka.Hosting;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Versioning;
using SelreDor.Security.Akka.Configurations;
using SelreDor.Security.Akka.Features.Vault.Actors.Contracts;
using SelreDor.Security.Akka.Actors.Contracts;
using VaultProviders;

namespace SelreDor.Security.Akka.Windows.Configurations;

[ExcludeFromCodeCoverage]
public static class ActorRegistry
{
    [SupportedOSPlatform("windows5.1.2600")]
    public static IActorRegistry ConfigureActorRegistrySecurityWindows(this IActorRegistry registry, ActorSystem system, IDependencyResolver resolver)
    {
        registry.ConfigureActorRegistrySecurity(system, resolver);
        // Registered as IStorage, the key that WindowsSecurityManager receives as
        // IRequiredActor<IStorage>, before the manager, which reads it as it starts.
        registry.TryRegister<IStorage>(system.ActorOf(resolver.Props<WindowsStorageActor>(), WindowsStorageActor.ActorName));
        // The manager is built from the resolver with IRequiredActor parameters for HashValidator,
        // SignatureValidator and IStorage. ActorName must stay unique among this system's
        // top-level actors, or ActorOf throws.
        registry.TryRegister<ISecurityManager>(system.ActorOf(resolver.Props<WindowsSecurityManager>(), WindowsSecurityManager.ActorName));
        return registry;
    }
}
