using Akka.Actor;

namespace Ixdalin.SelreDor.SDK.Configurations;

public static class SDKSystemActors
{
    /// <summary>
    /// Nobody until InitSelreDorSDKActors runs, so anything told to these beforehand is dropped.
    /// </summary>
    public static IActorRef SystemHardwareActor = ActorRefs.Nobody;
    public static IActorRef PackagesInstalledActor = ActorRefs.Nobody;
    public static IActorRef InstallPackageActor = ActorRefs.Nobody;
    public static IActorRef SystemActor = ActorRefs.Nobody;
}
