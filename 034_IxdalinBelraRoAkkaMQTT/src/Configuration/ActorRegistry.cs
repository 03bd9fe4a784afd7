/*
 * Registers the M2Mqtt actors first, then creates the mapper as a top-level actor named
 * MqttBelraRoMapper.Name, with props from the DI resolver, and records it in the registry.
 */
using Akka.Actor;
using Akka.DependencyInjection;
using Akka.Hosting;
using Ixdalin.BelraRo.Akka.MQTT.Actors;
using System.Diagnostics.CodeAnalysis;

namespace Ixdalin.BelraRo.Akka.MQTT.Configuration;

[ExcludeFromCodeCoverage]
public static class ActorRegistry
{
    public static IActorRegistry ConfigureActorRegistryBelraRoMqtt(this IActorRegistry registry, ActorSystem system, IDependencyResolver resolver)
    {
        Ixdalin.M2Mqtt.Akka.Configurations.ActorRegistry.ConfigureActorRegistryM2Mqtt(registry, system, resolver);

        // ActorOf runs before TryRegister, so the actor is created even if a registration already
        // exists.
        registry.TryRegister<MqttBelraRoMapper>(
            system.ActorOf(resolver.Props<MqttBelraRoMapper>(), MqttBelraRoMapper.Name)
            );

        return registry;
    }
}
