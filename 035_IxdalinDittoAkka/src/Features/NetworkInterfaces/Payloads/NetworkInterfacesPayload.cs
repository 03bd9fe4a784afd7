/*
 * Describes the JSON shape of a network-interfaces feature payload. The payload constructor wraps
 * a dictionary of per-interface data into properties and status objects, and the Newtonsoft
 * attributes fix the JSON key of each field.
 */
using System;
using System.Collections.Generic;
using Ixdalin.Ditto.Akka.Payloads.Contract;
using Newtonsoft.Json;

namespace Ixdalin.Ditto.Akka.Features.NetworkInterfaces.Payloads
{
    internal sealed class NetworkInterfacesPayload : DittoFunctionBlock
    {
        public NetworkInterfacesPayload(IDictionary<string, NetworkInterfaceData> interfaces)
        {
            // Definition is set to an empty array, and the given dictionary is stored by reference
            // under properties.status.interfaces, so a null dictionary stays null.
            Definition = Array.Empty<string>();
            Properties = new NetworkInterfacesProperties
            {
                Status = new NetworkInterfacesStatus { Interfaces = interfaces}
            };
        }
    }

    internal sealed class NetworkInterfacesProperties : DittoProperties
    {
    }

    internal sealed class NetworkInterfacesStatus : DittoStatus
    {
        [JsonProperty("interfaces")]
        public IDictionary<string, NetworkInterfaceData>? Interfaces { get; set; }
    }

    internal sealed class NetworkInterfaceData
    {
        [JsonProperty("name")]
        public string? Name { get; set; }

        [JsonProperty("iPv6")]
        public string? IPv6 { get; set; }

        [JsonProperty("iPv4")]
        public string? IPv4 { get; set; }

        [JsonProperty("mac")]
        public string? MAC { get; set; }

        [JsonProperty("description")]
        public string? Description { get; set; }
    }
}
