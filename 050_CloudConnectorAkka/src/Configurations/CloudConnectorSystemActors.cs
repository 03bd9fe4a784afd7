/*
 * Global handle to the connector actor, which stays ActorRefs.Nobody until
 * InitCloudConnectorActors runs.
 */
using Akka.Actor;

namespace CloudConnector.Akka.Configurations;

public static class CloudConnectorSystemActors
{
    public static IActorRef CloudConnectorActor = ActorRefs.Nobody;
}
