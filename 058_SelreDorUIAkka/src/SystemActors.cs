/*
 * Gives actors shared ways to reach well-known actors. Three methods build ActorSelections under
 * /user from the calling context's system name, and three static references start as Nobody until
 * assigned.
 */
using Akka.Actor;

namespace SelreDor.UI.Akka
{
    public static class SystemActors
    {
        public static ICanTell PackageDescriptionActor(IUntypedActorContext context)
        {
            var myAddress = context.System.ActorSelection("akka://" + context.System.Name + "/user/PackageDescriptionInfo");
            return myAddress;
        }
        public static ICanTell PackageDisplayInfoActor(IUntypedActorContext context)
        {
            var myAddress = context.System.ActorSelection("akka://" + context.System.Name + "/user/PackageDisplayInfoActor");
            return myAddress;
        }
        public static ICanTell OperationModeDescriptionActor(IUntypedActorContext context)
        {
            var myAddress = context.System.ActorSelection("akka://" + context.System.Name + "/user/OperationModeDescriptionActor");
            return myAddress;
        }

        public static IActorRef InstallerActor = ActorRefs.Nobody;
        public static IActorRef OperationModeScannerActor = ActorRefs.Nobody;
        public static IActorRef PackageScannerActor = ActorRefs.Nobody;
    }
}
