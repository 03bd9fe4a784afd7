/*
 * Starts the HTTP cloud connector actors on an actor system, all built with the given dependency
 * resolver. The base cloud connector actors come first, then one ClusterCloudConnectorHttpMapActor
 * under its fixed name, then the HTTP actors.
 */
using Akka.Actor;
using CloudConnector.Akka.Http.Actors;
using Akka.DependencyInjection;
using Ixdalin.Http.Akka.Configurations;
using CloudConnector.Akka.Configurations;

namespace CloudConnector.Akka.Http.Configurations
{
    public static class AkkaConfiguration
    {
        private static IActorRef _clusterCloudConnectorHTTPMapActor;

        public static void InitCloudConnectorHttpActors(this ActorSystem actorSystem, DependencyResolver resolver)
        {
            actorSystem.InitCloudConnectorActors(resolver);
            ClusterCloudConnectorHTTPMapActorSingleton(actorSystem, resolver);
            actorSystem.InitHttpAkkaActors(resolver);
        }

        private static IActorRef ClusterCloudConnectorHTTPMapActorSingleton(ActorSystem actorSystem,
            DependencyResolver resolver)
        {
            // The reference is cached in a static field shared by the whole process. A second call
            // returns the first actor, even for a different ActorSystem, so ActorOf is never asked
            // twice for the same top-level name.
            if (_clusterCloudConnectorHTTPMapActor == null)
            {
                _clusterCloudConnectorHTTPMapActor = actorSystem.ActorOf(resolver.Props<ClusterCloudConnectorHttpMapActor>(), ClusterCloudConnectorHttpMapActor.NAME);
            }

            return _clusterCloudConnectorHTTPMapActor;
        }
    }
}
