/*
 * Creates the peer-to-peer and subscription manager actors through the dependency resolver and
 * records them in the Akka.Hosting registry. It returns the same registry so calls can be chained.
 */
namespace ServiceBus.Akka.Configuration;

using System.Diagnostics.CodeAnalysis;

using global::Akka.Actor;
using global::Akka.DependencyInjection;
using global::Akka.Hosting;

using ServiceBus.Akka.Features.PeerToPeer.Actors;
using ServiceBus.Akka.Features.Subscription.Actors;

[ExcludeFromCodeCoverage]
public static class ActorRegistry
{
  public static IActorRegistry ConfigureActorRegistryServiceBus(this IActorRegistry registry, ActorSystem system, IDependencyResolver resolver)
  {
    // Each actor name must be unique among top-level actors, because ActorOf throws if the name is
    // already taken.
    registry.TryRegister<PeerToPeerManager>(system.ActorOf(resolver.Props<PeerToPeerManager>(), "PeerToPeerManager"));  
    registry.TryRegister<SubscriptionManager>(system.ActorOf(resolver.Props<SubscriptionManager>(), "SubscriptionManager"));

    return registry;
  }
}
