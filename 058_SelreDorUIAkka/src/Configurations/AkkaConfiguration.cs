/*
 * Creates the ClusterNotifyActor at top level under that name, resolving it through dependency
 * injection. The reference is cached in a static field, so later calls reuse the first actor
 * instead of creating another.
 */
using Akka.Actor;
using Akka.DependencyInjection;
using SelreDor.UI.Akka.Notification.Actors;

namespace SelreDor.UI.Akka.Configurations;

[System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
public static class AkkaConfiguration
{
    private static IActorRef _clusterNotifyActor;

    public static void InitClusterNotifyActors(this ActorSystem actorSystem, DependencyResolver resolver)
    {
        _clusterNotifyActor = ClusterNotifyActorSingleton(actorSystem, resolver);
    }

    private static IActorRef ClusterNotifyActorSingleton(ActorSystem actorSystem, DependencyResolver resolver)
    {
        if (_clusterNotifyActor == null)
            _clusterNotifyActor =
                actorSystem.ActorOf(resolver.Props<ClusterNotifyActor>(), "ClusterNotifyActor");

        return _clusterNotifyActor;
    }
}
