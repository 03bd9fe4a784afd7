/*
 * Gathers network interface details into a read-only map keyed by caller-chosen strings, built
 * once from a sequence of key/value pairs.
 */
using System.Collections.Generic;
using System.Linq;
using Ixdalin.Foundation;
using Ixdalin.Foundation.Collections.Generic;
using Ixdalin.Ditto.Akka.DTO.Interface;

namespace Ixdalin.Ditto.Akka.DTO;

/// <summary>
/// DTO for network interfaces details implementing the INetworkInterfacesDetails interface.
/// </summary>
public record NetworkInterfacesDetails: INetworkInterfacesDetails
{
    public NetworkInterfacesDetails(IEnumerable<KeyValuePair<string, INetworkInterfaceDetails>> networkInterfaces)
    {
        networkInterfaces.ThrowIfNull(nameof(networkInterfaces));
        // ToDictionary copies the pairs into a new dictionary, so later changes to the source
        // sequence have no effect here, and a repeated key throws ArgumentException.
        var networkInterfacesDict = networkInterfaces.ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
        NetworkInterfaces = new ReadOnlyDictionary<string, INetworkInterfaceDetails>(networkInterfacesDict);
    }

    public IReadOnlyDictionary<string, INetworkInterfaceDetails> NetworkInterfaces { get; }
}
