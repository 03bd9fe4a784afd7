/*
 * Creates the cloud connector actor under a fixed name through the dependency resolver and
 * publishes its reference in CloudConnectorSystemActors. A static cache returns the first
 * reference on later calls, so repeated initialisation does not try to create a second actor with
 * the same name.
 */
using Akka.Actor;
using Akka.DependencyInjection;
using CloudConnector.Akka.Actors;

namespace CloudConnector.Akka.Configurations;

public static class AkkaConfiguration
{
    public static void InitCloudConnectorActors(this ActorSystem actorSystem, DependencyResolver resolver)
    {
        CloudConnectorSystemActors.CloudConnectorActor = CloudConnectorActorSingleton(actorSystem, resolver);
    }

    /// <summary>
    /// Set on the first call and never cleared, even if a different ActorSystem is passed later.
    /// </summary>
    private static IActorRef _cloudConnectorActor;

    private static IActorRef CloudConnectorActorSingleton(ActorSystem actorSystem, DependencyResolver resolver)
    {
        if (_cloudConnectorActor is null)
            _cloudConnectorActor = actorSystem.ActorOf(resolver.Props<CloudConnectorActor>(), CloudConnectorActor.NAME);
        return _cloudConnectorActor;
    }
}
