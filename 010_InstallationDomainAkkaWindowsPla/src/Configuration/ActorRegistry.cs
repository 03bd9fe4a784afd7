/*
 * Extends the actor registry setup for the installation domain on Windows by handing everything to
 * the shared Windows platform registration, then returns the same registry so calls can chain.
 */
using Akka.Actor;
using Akka.DependencyInjection;
using Akka.Hosting;
using Ixdalin.WindowsPlatform.Akka.Configurations;
using System.Diagnostics.CodeAnalysis;

namespace InstallationDomain.Akka.WindowsPlatform.Configuration
{
    [ExcludeFromCodeCoverage]
    public static class ActorRegistry
    {
        public static IActorRegistry ConfigureActorRegistryInstallationDomainWindowsPlatform(this IActorRegistry registry, ActorSystem system, IDependencyResolver resolver)
        {
            registry.ConfigureActorRegistryWindowsPlatform(system, resolver);
            return registry;
        }
    }
}
