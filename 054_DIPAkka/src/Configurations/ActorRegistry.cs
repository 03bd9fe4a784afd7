/*
 * Creates the four top-level actors, the hardware mapper, operation manager, GARTEVO mapper and
 * VRM mapper, from dependency-injected Props and records each in the Akka.Hosting registry under
 * its own type. It returns the same registry so calls can be chained.
 */
using System.Diagnostics.CodeAnalysis;

using Akka.Actor;
using Akka.DependencyInjection;
using Akka.Hosting;

using DIP.Akka.Features.GARTEVO.Actors;
using DIP.Akka.Features.Hardware.Actors;
using DIP.Akka.Features.Operation.Actors;
using DIP.Akka.Features.VRM.Actors;

namespace DIP.Akka.Configurations;

[ExcludeFromCodeCoverage]
public static class ActorRegistry
{
    public static IActorRegistry ConfigureActorRegistryDIP(
        this IActorRegistry registry,
        ActorSystem system,
        IDependencyResolver resolver)
    {
        // Each actor is created under its Name constant at the top level, so a second run against
        // the same system fails in ActorOf on the duplicate name before TryRegister is reached.
        registry.TryRegister<DIPHardwareMapper>(
            system.ActorOf(resolver.Props<DIPHardwareMapper>(), DIPHardwareMapper.Name));
        
        registry.TryRegister<DIPOperationManager>(
            system.ActorOf(resolver.Props<DIPOperationManager>(), DIPOperationManager.Name));

        registry.TryRegister<GARTEVOMapper>(
            system.ActorOf(resolver.Props<GARTEVOMapper>(), GARTEVOMapper.Name));
        
        registry.TryRegister<VRMMapper>(
            system.ActorOf(resolver.Props<VRMMapper>(), VRMMapper.Name));

        return registry;
    }
}
