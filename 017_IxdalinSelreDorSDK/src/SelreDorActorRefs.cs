/*
 * Resolves the remote service bus actor through an actor selection built from one process-wide
 * host address, which is localhost until SetSelreDorAddress changes it.
 */
using Akka.Actor;

namespace Ixdalin.SelreDor.SDK;

internal class SelreDorActorRefs
{
    private static string SelreDorAddress = "localhost";
    public static void SetSelreDorAddress(string address) => SelreDorAddress = address;

    public static ICanTell GetServiceBusActor(IUntypedActorContext Context) =>
        Context.ActorSelection(Constants.ServiceBusActorPath(SelreDorAddress));

}
