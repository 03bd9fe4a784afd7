/*
 * Creates the three Scoop mapper actors as top-level actors of the given system, each built with
 * Props from the dependency resolver so that its constructor dependencies come from the service
 * container, and records each one in the hosting actor registry under its actor type.
 */
using System.Diagnostics.CodeAnalysis;
using Akka.Actor;
using Akka.DependencyInjection;
using Akka.Hosting;
using Ixdalin.Scoop.Akka.Features.Apps.Actors;
using Ixdalin.Scoop.Akka.Features.Commands.Actors;
using Ixdalin.Scoop.Akka.Features.Manifest.Actors;

namespace Ixdalin.Scoop.Akka.Configurations;

[ExcludeFromCodeCoverage]
public static class ActorRegistry
{
    public static IActorRegistry ConfigureActorRegistryScoop(this IActorRegistry registry, ActorSystem system, IDependencyResolver resolver)
    {
        registry.TryRegister<ScoopManifestMapper>(system.ActorOf( resolver.Props<ScoopManifestMapper>(), nameof(ScoopManifestMapper)));
        registry.TryRegister<ScoopCommandsMapper>( system.ActorOf( resolver.Props<ScoopCommandsMapper>(), nameof(ScoopCommandsMapper)));
        // The name comes from the Name constant, which equals nameof(ScoopAppsMapper), so all
        // three actors are named after their classes; ActorOf throws if a name is already in use
        // in the system.
        registry.TryRegister<ScoopAppsMapper>( system.ActorOf( resolver.Props<ScoopAppsMapper>(), ScoopAppsMapper.Name));
            
        return registry;
    }
}
