/*
 * Carries a network interface's name, IPv4 and IPv6 addresses, MAC, description, interface type
 * and operational status, exposed through INetworkInterfaceDetails.
 */
namespace Ixdalin.WindowsPlatform.Akka.DTO
{
    using System.Net.NetworkInformation;

    public record NetworkInterfaceDetails(
        string Name,
        string IPv6,
        string IPv4,
        string MAC,
        string Description,
        NetworkInterfaceType Type,
        OperationalStatus Status) : Interface.INetworkInterfaceDetails;
}
