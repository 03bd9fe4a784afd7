/*
 * Creates the network drive actors and registers each one in the Akka registry under its own type,
 * so other code can look them up by type. The Windows security actors are registered first, then
 * the status checker pool, the list actor, the delete actor and the configurator actor. The list
 * actor is sent a remap message as soon as it is registered, so remapping starts at startup
 * without any other caller.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;

using Akka.Actor;
using Akka.DependencyInjection;
using Akka.Hosting;
using Akka.Routing;

using SelreDor.UI.NetworkFolders.Features.ConfigureNetworkDrive;
using SelreDor.UI.NetworkFolders.Features.DeleteNetworkDrive;
using SelreDor.UI.NetworkFolders.Features.ListNetworkDrives;

using static SelreDor.Security.Akka.Windows.Configurations.ActorRegistry;

namespace SelreDor.UI.NetworkFolders.DependencyInjection;

[ExcludeFromCodeCoverage]
public static class AkkaRegistry
{
    [SupportedOSPlatform("windows5.1.2600")]
    public static IActorRegistry ConfigureNetworkDrivesAkkaRegistry(
        this IActorRegistry registry,
        ActorSystem system,
        IDependencyResolver resolver
    )
    {
        // Windows security actors are registered on Windows, and on Linux where the Windows host's
        // stand-ins answer.
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows) || RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
            registry.ConfigureActorRegistrySecurityWindows(system, resolver);

        // The registry holds the router rather than a single actor, so status checks sent to it
        // are spread round-robin over five instances.
        registry.Register<NetworkDriveStatusCheckerActor>(
            system.ActorOf(resolver.Props<NetworkDriveStatusCheckerActor>().WithRouter(new RoundRobinPool(5))),
            false
        );

        var listNetworkDrivesActor = system.ActorOf(resolver.Props<ListNetworkDrivesActor>());

        registry.Register<ListNetworkDrivesActor>(listNetworkDrivesActor, false);

        // Tell does not wait for a reply, so this method returns while the remap message may still
        // be queued in the list actor's mailbox.
        listNetworkDrivesActor.Tell(RemapNetworkDrives.Instance);

        registry.Register<DeleteNetworkDriveActor>(
            system.ActorOf(resolver.Props<DeleteNetworkDriveActor>()),
            false
        );

        registry.Register<NetworkDriveConfiguratorActor>(
            system.ActorOf(resolver.Props<NetworkDriveConfiguratorActor>()),
            false
        );

        // The same registry is returned so registration calls can be chained.
        return registry;
    }
}
