/*
 * Creates the cluster HTTP actor as a top-level actor with injected dependencies and exposes its
 * reference through HttpSystemActors.
 */
using Akka.Actor;
using Akka.DependencyInjection;
using Ixdalin.Http.Akka.Actors;

namespace Ixdalin.Http.Akka.Configurations
{
    public static class AkkaConfiguration
    {
        private static IActorRef _clusterHttpActor;

        public static void InitHttpAkkaActors(
            this ActorSystem actorSystem,
            DependencyResolver resolver
        )
        {
            HttpSystemActors.ClusterHttpActor = ClusterHttpActorSingleton(actorSystem, resolver);
        }

        private static IActorRef ClusterHttpActorSingleton(
            ActorSystem actorSystem,
            DependencyResolver resolver
        )
        {
            // The actor is created once, and later calls return the cached reference instead of
            // calling ActorOf again with the same name.
            if (_clusterHttpActor is null)
            {
                _clusterHttpActor = actorSystem.ActorOf(
                    resolver.Props<ClusterHttpActor>(), ClusterHttpActor.NAME
                );
            }

            return _clusterHttpActor;
        }
    }
}
