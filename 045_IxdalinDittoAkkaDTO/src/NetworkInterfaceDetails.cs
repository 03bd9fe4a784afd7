/*
 * Describes one network interface by its name, IPv4, IPv6 and MAC address text and a description,
 * stored exactly as passed and fixed after construction.
 */
using Ixdalin.Ditto.Akka.DTO.Interface;

namespace Ixdalin.Ditto.Akka.DTO;

/// <summary>
/// DTO for network interface details implementing the INetworkInterfaceDetails interface.
/// </summary>
public record NetworkInterfaceDetails : INetworkInterfaceDetails
{
    /// <summary>
    /// The ipv6 argument comes before ipv4.
    /// </summary>
    public NetworkInterfaceDetails(string name, string ipv6, string ipv4, string mac, string description)
    {
        Name = name;
        IPv6 = ipv6;
        IPv4 = ipv4;
        MAC = mac;
        Description = description;
    }

    public string Name { get; }

    public string IPv6 { get; }

    public string IPv4 { get; }

    public string MAC { get; }

    public string Description { get; }
}
