/*
 * Creates the UI SDK's top-level actors in the given actor system and records each one in the
 * Akka.Hosting actor registry so that other code can fetch it by type. The lower SDK's
 * subscription and peer-to-peer registrations run first. Then three actors are built from
 * DI-resolved Props and registered in turn.
 */
using System.Diagnostics.CodeAnalysis;

using Akka.DependencyInjection;
using Akka.Hosting;

using SelreDor.UI.Akka.SDK.Actors;

using ActorSystem = Akka.Actor.ActorSystem;

namespace SelreDor.UI.Akka.SDK.Configurations;

/// <summary>
/// Extension methods for configuring the Software Management UI Akka SDK actor registry.
/// </summary>
[ExcludeFromCodeCoverage]
public static class ActorRegistry
{
    /// <summary>
    /// Extension methods for configuring the Software Management UI Akka SDK actor registry.
    /// </summary>
    /// <param name="registry">Actor registry provided by DI system.</param>
    /// <param name="system">ActorSystem initialization value.</param>
    /// <param name="resolver">Dependency Injection resolver.</param>
    public static void ConfigureActorRegistrySelreDorUIAkkaSDK(
        this IActorRegistry registry,
        ActorSystem system,
        IDependencyResolver resolver)
    {
        // InstalledPackagesMapActor reads IRequiredActor<PackagesInstalledMapper>.ActorRef in its
        // constructor, so that mapper must be in the registry by the time the actor is
        // constructed.
        Ixdalin.SelreDor.SDK.Configurations.ActorRegistry.ConfigureActorRegistrySelreDorSDKSubscription(registry, system, resolver);
        Ixdalin.SelreDor.SDK.Configurations.ActorRegistry.ConfigureActorRegistrySelreDorSDKPeerToPeer(registry, system, resolver);

        const string OPERATION_MODE_MANAGER_MAP_ACTOR = "OperationModeManagerMapActor";
        // Each ActorOf uses a fixed top-level name, and top-level names must be unique, so calling
        // this method twice on the same system fails.
        registry.Register<OperationModeManagerMapActor>(
                                                        system.ActorOf(
                                                                       resolver.Props<OperationModeManagerMapActor>(),
                                                                       OPERATION_MODE_MANAGER_MAP_ACTOR));

        const string INSTALLED_PACKAGES_MAP_ACTOR = "InstalledPackagesMapActor";
        // resolver.Props lets the DI container supply the constructor arguments, here the two
        // actor factories and the required mapper actor.
        registry.Register<InstalledPackagesMapActor>(
                                                     system.ActorOf(
                                                                    resolver.Props<InstalledPackagesMapActor>(),
                                                                    INSTALLED_PACKAGES_MAP_ACTOR));

        const string PACKAGE_INSTALLATION_MAP_PACKAGES_INSTALLED_ACTOR = "PackageInstallationMapActor";
        registry.Register<PackageInstallationMapActor>(
                                                       system.ActorOf(
                                                                      resolver.Props<PackageInstallationMapActor>(),
                                                                      PACKAGE_INSTALLATION_MAP_PACKAGES_INSTALLED_ACTOR));
    }
}
