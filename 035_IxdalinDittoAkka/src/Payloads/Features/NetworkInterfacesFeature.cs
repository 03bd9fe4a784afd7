/*
 * Builds the network interfaces feature. The constructor wraps a caller-supplied map of
 * NetworkInterface entries as properties.status.interfaces. As with hard drives, the definition
 * list is empty, so no definition key is written. Each entry carries the interface name,
 * addresses, hardware address and description as strings.
 */
using Ixdalin.Ditto.Akka.Payloads.Contract;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Ixdalin.Ditto.Akka.Payloads.Features
{
    internal class NetworkInterfacesFeature : FunctionBlock
    {
        public NetworkInterfacesFeature(IDictionary<string, NetworkInterface> interfaces)
        {
            // Empty but not null, since ShouldSerializeDefinition calls Any on this list.
            Definition = new List<string>();

            Properties =
                new NetworkInterfacesProperties
                {
                    Status = new NetworkInterfacesStatus
                    {
                        Interfaces = interfaces
                    }
                };
        }
    }

    internal class NetworkInterfacesProperties : Properties
    {
        public NetworkInterfacesProperties() { }
    }

    internal class NetworkInterfacesStatus : Status
    {
        [JsonProperty("interfaces")]
        public IDictionary<string, NetworkInterface> Interfaces { get; set; }
    }

    internal class NetworkInterface
    {
        [JsonProperty("name")]
        public string Name { get; set; }
        /// <summary>
        /// The JSON keys iPv6, iPv4 and mac come from these attributes, not from the property
        /// names.
        /// </summary>
        [JsonProperty("iPv6")]
        public string IPv6 { get; set; }
        [JsonProperty("iPv4")]
        public string IPv4 { get; set; }
        [JsonProperty("mac")]
        public string MAC { get; set; }
        [JsonProperty("description")]
        public string Description { get; set; }
    }
}
