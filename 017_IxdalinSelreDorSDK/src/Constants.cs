/*
 * Builds the Akka.TCP path of the remote service bus actor for a host.
 */
namespace Ixdalin.SelreDor.SDK;

internal struct Constants
{
    public static string ServiceBusActorPath(string address) =>  $"akka.tcp://SystemManagement@{address}:5373/user/ServiceBusActor";
}
