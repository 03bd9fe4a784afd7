/*
 * Extension hook for registering this platform's actors with the Akka.Hosting actor registry. As
 * shown, it adds no actors and returns the same registry so calls can be chained.
 */
using Akka.Actor;
using Akka.DependencyInjection;
using Akka.Event;
using Akka.Hosting;
using System.Diagnostics.CodeAnalysis;

namespace ServiceBus.Akka.WindowsPlatform.Configuration
{
    [ExcludeFromCodeCoverage]
    public static class ActorRegistry
    {
        public static IActorRegistry ConfigureActorRegistryServiceBusWindowsPlataform(this IActorRegistry registry, ActorSystem system, IDependencyResolver resolver)
        {
            
            return registry;
        }
    }
}
