/*
 * Immutable record mapping string keys to network interface details, copied into a new dictionary
 * at construction.
 */
using System.Collections.Generic;
using System.Linq;
using Ixdalin.Foundation;
using Ixdalin.Foundation.Collections.Generic;
using Ixdalin.WindowsPlatform.Akka.DTO.Interface;

namespace Ixdalin.WindowsPlatform.Akka.DTO;

public record NetworkInterfacesDetails : INetworkInterfacesDetails
{
    private readonly IReadOnlyDictionary<string, INetworkInterfaceDetails> _networkInterfaces;

    /// <summary>
    /// ToDictionary compares keys case-sensitively and throws on a duplicate or null key, so "eth0"
    /// and "Eth0" are two entries but two "eth0" keys fail. The copy hides any later changes to the
    /// source sequence.
    /// </summary>
    public NetworkInterfacesDetails(IEnumerable<KeyValuePair<string, INetworkInterfaceDetails>> networkInterfaces) => _networkInterfaces = new ReadOnlyDictionary<string, INetworkInterfaceDetails>(networkInterfaces.ThrowIfNull(nameof(networkInterfaces)).ToDictionary(kvp => kvp.Key, kvp => kvp.Value));

    public IReadOnlyDictionary<string, INetworkInterfaceDetails> NetworkInterfaces => _networkInterfaces;
}
