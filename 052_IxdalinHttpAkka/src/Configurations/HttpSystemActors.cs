/*
 * Holds the cluster HTTP actor reference, which is Nobody until InitHttpAkkaActors runs.
 */
using Akka.Actor;

namespace Ixdalin.Http.Akka.Configurations
{
    public static class HttpSystemActors
    {
        public static IActorRef ClusterHttpActor = ActorRefs.Nobody;
    }
}
