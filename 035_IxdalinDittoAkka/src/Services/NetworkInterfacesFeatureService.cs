/*
 * Converts a network-interfaces DTO into the Ditto feature JSON. Each interface's name,
 * description, IPv4, IPv6 and MAC are copied under its original key. A null DTO, or a null or
 * empty interface map, produces a feature holding an empty dictionary.
 */
using Ixdalin.Ditto.Akka.DTO.Interface;
using Ixdalin.Ditto.Akka.Payloads.Features;
using Ixdalin.Ditto.Akka.Services.Contract;
using Ixdalin.Foundation;
using Ixdalin.Foundation.Collections.Generic;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace Ixdalin.Ditto.Akka.Services
{
    public class NetworkInterfacesFeatureService : INetworkInterfacesFeatureService
    {
        public JObject CreateNetworkInterfacesFeature(INetworkInterfacesDetails dto)
        {
            if (dto == null || dto.NetworkInterfaces.IsNullOrEmpty())
            {
                return new NetworkInterfacesFeature(
                    new Dictionary<string, NetworkInterface>()).ToJObject();
            }

            IDictionary<string, NetworkInterface> networkDetails = new Dictionary<string, NetworkInterface>();

            // Unlike the health sensors, no field is checked here, so null values pass straight
            // into the output. Keys stay unique because they come from the source map.
            dto.NetworkInterfaces.ForEach(networkInterface => 
            {
                networkDetails.Add(networkInterface.Key, new NetworkInterface()
                {
                    Name = networkInterface.Value.Name,
                    Description = networkInterface.Value.Description,
                    IPv4 = networkInterface.Value.IPv4,
                    IPv6 = networkInterface.Value.IPv6,
                    MAC = networkInterface.Value.MAC
                });
            });

            return new NetworkInterfacesFeature(networkDetails).ToJObject();
        }
    }
}
