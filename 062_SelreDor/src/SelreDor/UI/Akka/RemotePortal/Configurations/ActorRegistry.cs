using Akka.Actor;
using Akka.Hosting;
using Akka.DependencyInjection;
using Ixdalin.RemotePortal.Akka.Http.Configurations;
using SelreDor.UI.Akka.RemotePortal.Actors;

namespace SelreDor.UI.Akka.RemotePortal.Configurations;

/// <summary>
/// This class provides extension methods on the <see cref="IActorRegistry"/> interface
/// </summary>
public static class ActorRegistry
{
    /// <summary>
    /// Adds required actors to the <see cref="IActorRegistry"/>
    /// </summary>
    /// <param name="registry">The <see cref="IActorRegistry"/></param>
    /// <param name="system">The <see cref="ActorSystem"/> hosting the instances</param>
    /// <param name="resolver">The <see cref="IDependencyResolver"/> hosting the instances</param>
    public static IActorRegistry ConfigureActorRegistrySelreDorUIAkkaRemotePortal(
        this IActorRegistry registry,
        ActorSystem system,
        IDependencyResolver resolver)
    {
        // The remote portal HTTP actors are registered first, before the mapper is created in the
        // same system.
        registry.ConfigureActorRegistryRemotePortalAkkaHttp(system, resolver);

        // The mapper is created under a fixed name, so running this twice against one ActorSystem
        // fails because the name is already taken.
        registry.Register<SelreDorUIRemotePortalMapper>(
            system.ActorOf(resolver.Props<SelreDorUIRemotePortalMapper>(), SelreDorUIRemotePortalMapper.NAME));

        return registry;
    }
}
