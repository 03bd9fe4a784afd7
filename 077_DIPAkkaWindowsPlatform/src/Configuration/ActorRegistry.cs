/*
 * Extends an Akka.Hosting actor registry for the Windows platform.
 */
using Akka.Actor;
using Akka.DependencyInjection;
using Akka.Hosting;
using System.Diagnostics.CodeAnalysis;

namespace DIP.Akka.WindowsPlatform.Configuration;

[ExcludeFromCodeCoverage]
public static class ActorRegistry
{
    public static IActorRegistry ConfigureActorRegistryDIPWindowsPlatform(
        this IActorRegistry registry,
        ActorSystem system,
        IDependencyResolver resolver)
    {
        Ixdalin.WindowsPlatform.Akka.Configurations.ActorRegistry.ConfigureActorRegistryWindowsPlatform(registry, system,resolver);

        // The platform registration runs first, and the same registry is returned so calls can be
        // chained.
        return registry;
    }
}
