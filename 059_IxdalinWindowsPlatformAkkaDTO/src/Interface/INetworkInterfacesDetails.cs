/*
 * Windows platform network interfaces keyed by string; each entry exposes its name, IPv4, IPv6,
 * MAC address and description as read-only strings.
 */
using System.Collections.Generic;

namespace Ixdalin.WindowsPlatform.Akka.DTO.Interface;

public interface INetworkInterfacesDetails
{
    IReadOnlyDictionary<string, INetworkInterfaceDetails> NetworkInterfaces { get; }
}

public interface INetworkInterfaceDetails
{
    string Name { get; }

    string IPv6 { get; }

    string IPv4 { get; }

    string MAC { get; }

    string Description { get; }
}
