/*
 * Creates the SDK's four top-level actors in the given ActorSystem through the dependency resolver
 * and stores their refs in SDKSystemActors' static fields. Each actor has a helper that caches its
 * ref in a static field. Repeated initialization therefore returns the existing refs instead of
 * creating the actors again under the same names.
 */
using Akka.Actor;
using Akka.DependencyInjection;

namespace Ixdalin.SelreDor.SDK.Configurations;

public static class AkkaConfiguration
{
    /// <summary>
    /// Static caches that last for the life of the process. Each stays null until its helper first
    /// runs.
    /// </summary>
    static IActorRef? _systemActor;
    static IActorRef? _systemHardwareActor;
    static IActorRef? _installPackageActor;
    static IActorRef? _packagesInstalledActor;

    public static void InitSelreDorSDKActors(this ActorSystem actorSystem,
                                           DependencyResolver resolver)
    {
        SDKSystemActors.SystemActor = SystemActorSingleton(actorSystem, resolver);

        SDKSystemActors.SystemHardwareActor = SystemHardwareActorSingleton(actorSystem, resolver);

        // PackagesInstalledActor is created before InstallPackageActor. Each assignment replaces
        // the Nobody default held in SDKSystemActors.
        SDKSystemActors.PackagesInstalledActor = PackagesInstalledActorSingleton(actorSystem, resolver);

        SDKSystemActors.InstallPackageActor = InstallPackageActorSingleton(actorSystem, resolver);
    }

    static IActorRef SystemActorSingleton(ActorSystem actorSystem,
                                          DependencyResolver resolver)
    {
        if (_systemActor is null)
        {
            // Calling ActorOf twice with the same top-level name in one system throws, and the
            // null check keeps this from happening.
            _systemActor = actorSystem.ActorOf(resolver.Props<Akka.Actors.SystemActor>(), "SystemActor");
        }
        return _systemActor;
    }

    static IActorRef SystemHardwareActorSingleton(ActorSystem actorSystem,
                                                  DependencyResolver resolver)
    {
        if (_systemHardwareActor is null)
        {
            _systemHardwareActor = actorSystem.ActorOf(resolver.Props<Akka.Actors.SystemHardwareActor>(), "SystemHardwareActor");
        }
        return _systemHardwareActor;
    }

    static IActorRef? InstallPackageActorSingleton(ActorSystem actorSystem,
                                                   DependencyResolver resolver)
    {
        if (_installPackageActor is null)
        {
            // This actor is named by its NAME constant, while the first two helpers use literal
            // strings.
            _installPackageActor = actorSystem.ActorOf(resolver.Props<Akka.Actors.InstallPackageActor>(), Akka.Actors.InstallPackageActor.NAME);
        }
        return _installPackageActor;
    }

    static IActorRef? PackagesInstalledActorSingleton(ActorSystem actorSystem,
                                                      DependencyResolver resolver)
    {
        if (_packagesInstalledActor is null)
        {
            _packagesInstalledActor = actorSystem.ActorOf(resolver.Props<Akka.Actors.PackagesInstalledActor>(), Akka.Actors.PackagesInstalledActor.NAME);
        }
        return _packagesInstalledActor;
    }
}
