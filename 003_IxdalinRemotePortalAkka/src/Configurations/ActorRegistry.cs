using System.Diagnostics.CodeAnalysis;
using Akka.Actor;
using Akka.DependencyInjection;
using Akka.Hosting;
using Ixdalin.RemotePortal.Akka.Actors;

namespace Ixdalin.RemotePortal.Akka.Configurations;

/// <summary>
/// This class adds the specific actors for Remote Portal to the ActorRegistry
/// </summary>
[ExcludeFromCodeCoverage]
public static class ActorRegistry
{
    /// <summary>
    /// Configure the actor registry with the actors for Remote Portal
    /// </summary>
    /// <param name="registry"></param>
    /// <param name="system"></param>
    /// <param name="resolver"></param>
    /// <returns></returns>
    public static IActorRegistry ConfigureActorRegistryRemotePortalAkka(this IActorRegistry registry, ActorSystem system, IDependencyResolver resolver)
    {
        // The mapper is a top-level actor named by its Name constant, so a second call fails on
        // the duplicate name. With false, an existing registration is kept.
        registry.TryRegister<RemotePortalMapper>(system.ActorOf(resolver.Props<RemotePortalMapper>(), RemotePortalMapper.Name), false);

        return registry;
    }
}
