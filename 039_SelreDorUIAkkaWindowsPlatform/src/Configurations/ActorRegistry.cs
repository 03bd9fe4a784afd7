/*
 * Adds this application's actor registrations by passing the same actor system and resolver to the
 * Windows platform registration, then returns the registry so calls can be chained.
 */
using Akka.Actor;
using Akka.DependencyInjection;
using Akka.Hosting;
using Ixdalin.WindowsPlatform.Akka.Configurations;
using System.Diagnostics.CodeAnalysis;

namespace SelreDor.UI.Akka.WindowsPlatform.Configurations;

[ExcludeFromCodeCoverage(Justification = "Akka.NET Hosting has not good support for Unt Tests.")]
public static class ActorRegistry
{
    public static IActorRegistry ConfigureActorRegistrySelreDorUIAkkaWindowsPlatform(this IActorRegistry registry, ActorSystem system, IDependencyResolver resolver)
    {
        registry.ConfigureActorRegistryWindowsPlatform(system, resolver);

        return registry;
    }
}
