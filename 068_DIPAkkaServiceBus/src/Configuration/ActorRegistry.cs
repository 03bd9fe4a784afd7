using System.Diagnostics.CodeAnalysis;
using Akka.Actor;
using Akka.DependencyInjection;
using Akka.Hosting;
using DIP.Akka.ServiceBus.Actors;

namespace DIP.Akka.ServiceBus.Configuration;

/// <summary>
///     Used for registering the actors with the ActorRegistry
/// </summary>
[ExcludeFromCodeCoverage]
public static class ActorRegistry
{
    /// <summary>
    ///     Registers the actors with the ActorRegistry
    /// </summary>
    /// <param name="registry"> The ActorRegistry to register the actors with </param>
    /// <param name="system"> Used to instantiate the actors </param>
    /// <param name="resolver"> Used to instantiate the actors </param>
    /// <returns> The ActorRegistry with the registered actors </returns>
    public static IActorRegistry ConfigureActorRegistryDIPServiceBus(this IActorRegistry registry,
        ActorSystem system, IDependencyResolver resolver)
    {
        // The actor is created before it is registered, so calling this twice on one system fails
        // on the duplicate actor name. TryRegister keeps any existing ServiceBusDIPMapper entry
        // rather than replacing it.
        registry.TryRegister<ServiceBusDIPMapper>(
            system.ActorOf(resolver.Props<ServiceBusDIPMapper>(), nameof(ServiceBusDIPMapper)));

        return registry;
    }
}
