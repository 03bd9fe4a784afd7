/*
 * Resolves the ProvisioningInfo actor by path under this actor system's user guardian.
 */
using Akka.Actor;

namespace Ixdalin.BelraRo.Akka;

internal static class SystemActors
{
    public static ICanTell ProvisioningInfoActor(IUntypedActorContext context)
    {
        return context.System.ActorSelection($"akka://{context.System.Name}/user/ProvisioningInfo");
    }
}
