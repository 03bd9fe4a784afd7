/*
 * Immutable record describing one network interface: its name, IPv6 and IPv4 addresses, MAC and
 * description, all kept as plain strings.
 */
using Ixdalin.WindowsPlatform.Akka.DTO.Interface;

namespace Ixdalin.WindowsPlatform.Akka.DTO;

public record NetworkInterfaceDetails : INetworkInterfaceDetails
{
    /// <summary>
    /// Addresses are stored as text, unparsed and unchecked, so any string is accepted.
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
