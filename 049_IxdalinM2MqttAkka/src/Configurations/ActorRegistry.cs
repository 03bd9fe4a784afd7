/*
 * Starts ClusterMqttClient as a top-level actor from dependency-injected props and records it in
 * the hosting registry under its type, so other code can look it up.
 */
using Akka.Actor;
using Akka.DependencyInjection;
using Akka.Hosting;
using Ixdalin.M2Mqtt.Akka.Actors;
using System.Diagnostics.CodeAnalysis;

namespace Ixdalin.M2Mqtt.Akka.Configurations;

[ExcludeFromCodeCoverage]
public static class ActorRegistry
{
  public static IActorRegistry ConfigureActorRegistryM2Mqtt(this IActorRegistry registry, ActorSystem system, IDependencyResolver resolver)
  {

    registry.TryRegister<ClusterMqttClient>(system.ActorOf(resolver.Props<ClusterMqttClient>(), nameof(ClusterMqttClient)));

    return registry;
  }
}
