/*
 * Creates the HTTP actors as top-level actors of the given system, each built through the
 * dependency resolver and named after its type, and registers each one under its type in the
 * hosting registry.
 */
using System.Diagnostics.CodeAnalysis;
using Akka.Actor;
using Akka.DependencyInjection;
using Akka.Hosting;
using Ixdalin.Http.Akka.Actors;

namespace Ixdalin.Http.Akka.Configurations;

[ExcludeFromCodeCoverage]
public static class ActorRegistry
{
    public static IActorRegistry ConfigureActorRegistryHttpAkka(this IActorRegistry registry, ActorSystem system, IDependencyResolver resolver, bool enableEventStream = false)
    {
        // Actor names are fixed, so this must run once per actor system, because Akka rejects a
        // second top-level actor with the same name.
        if (enableEventStream)
            registry.TryRegister<EventStreamHttpActor>(system.ActorOf(resolver.Props<EventStreamHttpActor>(), nameof(EventStreamHttpActor)));
        registry.TryRegister<HttpActor>(system.ActorOf(resolver.Props<HttpActor>(), nameof(HttpActor)));
        registry.TryRegister<HttpSequenceActor>(system.ActorOf(resolver.Props<HttpSequenceActor>(), nameof(HttpSequenceActor)));
        return registry;
    }
}
