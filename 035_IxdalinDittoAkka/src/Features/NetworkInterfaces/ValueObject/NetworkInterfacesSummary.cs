/*
 * Copies interface details into its own dictionary of NetworkInterface values at construction,
 * then turns them into a JSON payload on demand. CreatePayload builds the per-interface data
 * dictionary through CreatePayloadObject, wraps it in a NetworkInterfacesPayload and converts it
 * to a JObject. Both CreatePayloadObject and TryCreatePayloadObject treat an empty interface set
 * as invalid and fall back to an empty immutable dictionary.
 */
using System.Collections.Generic;
using System.Linq;
using Ixdalin.Ditto.Akka.Features.NetworkInterfaces.DTOs;
using Ixdalin.Ditto.Akka.Features.NetworkInterfaces.Payloads;
using Ixdalin.Ditto.Akka.ValueObject.Contract;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Immutable;
using System;

namespace Ixdalin.Ditto.Akka.Features.NetworkInterfaces.ValueObject
{
    internal sealed class NetworkInterfacesSummary : IPayload<JObject>, IPayloadObject<IDictionary<string, NetworkInterfaceData>>
    {
        public NetworkInterfacesSummary(IReadOnlyDictionary<string, NetworkInterfaceDetails> interfaces)
        {
            ArgumentNullException.ThrowIfNull(interfaces, nameof(interfaces));

            // Keys come from a dictionary, so ToDictionary cannot meet duplicates here; entries
            // eth0 and wlan0, for example, yield two NetworkInterface values under the same keys.
            Networks = interfaces.ToDictionary(kvp => kvp.Key, kvp => new NetworkInterface()
            {
                Name = kvp.Value.Name,
                IPv6 = kvp.Value.IPv6,
                IPv4 = kvp.Value.IPv4,
                MAC = kvp.Value.MAC,
                Description = kvp.Value.Description
            });
        }

        public IDictionary<string, NetworkInterface> Networks { get; }

        public JObject CreatePayload()
        {
            return new NetworkInterfacesPayload(CreatePayloadObject()).ToJObject(NullValueHandling.Ignore);
        }
        
        public IDictionary<string, NetworkInterfaceData> CreatePayloadObject()
        {
            if(NetworkInterfacesAreValid())
                return BuildPayloadObject();

            IDictionary<string, NetworkInterfaceData> result = ImmutableDictionary<string, NetworkInterfaceData>.Empty;
            return result;
        }

        public bool TryCreatePayloadObject(out IDictionary<string, NetworkInterfaceData> payloadObject)
        {
            payloadObject = ImmutableDictionary<string, NetworkInterfaceData>.Empty;
            try {
                // Returns false with the empty dictionary still in place both when there are no
                // interfaces and when building throws, so callers cannot tell the two cases apart.
                if(!NetworkInterfacesAreValid()) return false;

                payloadObject = BuildPayloadObject();
                return true;
            } catch {
                return false;
            }
        }

        /// <summary>
        /// Valid means only that at least one interface is present; the field values are not
        /// checked.
        /// </summary>
        private bool NetworkInterfacesAreValid() => Networks.Any();

        private IDictionary<string, NetworkInterfaceData> BuildPayloadObject() 
        {
            return Networks.ToDictionary(kvp => kvp.Key, kvp => new NetworkInterfaceData()
            {
                Name = kvp.Value.Name,
                IPv6 = kvp.Value.IPv6,
                IPv4 = kvp.Value.IPv4,
                MAC = kvp.Value.MAC,
                Description = kvp.Value.Description
            });
        }
    }

    internal sealed class NetworkInterface
    {
        public string? Name { get; init; }

        public string? IPv6 { get; init; }

        public string? IPv4 { get; init; }

        public string? MAC { get; init; }

        public string? Description { get; init; }
    }
}
