/*
 * Extends the Akka.Hosting actor registry so startup can create this domain's top-level actors and
 * look them up by type. Each actor is built from dependency-injection props, named after its class
 * and registered under that class. The downloader actors are then added through their own
 * extension, and the same registry is returned so calls can be chained.
 */
using System.Diagnostics.CodeAnalysis;
using Akka.Actor;
using Akka.DependencyInjection;
using Akka.Hosting;
using InstallationDomain.Akka.Actors;
using InstallationDomain.Akka.Features.Hashing.Actors;
using InstallationDomain.Akka.Features.Installation.Actors;
using InstallationDomain.Akka.Features.SoftwareComponents.Actors;
using SelreDor.Downloader.Configuration;

namespace InstallationDomain.Akka.Configurations;

[ExcludeFromCodeCoverage]
public static class ActorRegistry
{
    public static IActorRegistry ConfigureActorRegistryInstallationDomain(this IActorRegistry registry, ActorSystem system, IDependencyResolver resolver)
    {
        // Each actor is created before TryRegister runs and gets a fixed top-level name, so this
        // method should run once per actor system, because a second call would reuse the same
        // actor names.
        registry.TryRegister<SelreDorCommandManager>(system.ActorOf(resolver.Props<SelreDorCommandManager>(), nameof(SelreDorCommandManager)));

        registry.TryRegister<ComponentMapper>(system.ActorOf(resolver.Props<ComponentMapper>(), nameof(ComponentMapper)));

        registry.TryRegister<ComponentsInstalledMapper>(system.ActorOf(resolver.Props<ComponentsInstalledMapper>(), nameof(ComponentsInstalledMapper)));

        registry.TryRegister<InstallationValidator>(system.ActorOf(resolver.Props<InstallationValidator>(), nameof(InstallationValidator)));

        registry.TryRegister<FileHashValidator>(system.ActorOf(resolver.Props<FileHashValidator>(), nameof(FileHashValidator)));

        registry.ConfigureDownloaderActors(system);

        return registry;
    }
}
