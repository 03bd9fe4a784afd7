/*
 * Contract that turns network interface details into the NetworkInterfaces feature JSON object.
 */
using Ixdalin.Ditto.Akka.DTO.Interface;
using Newtonsoft.Json.Linq;

namespace Ixdalin.Ditto.Akka.Services.Contract
{
    public interface INetworkInterfacesFeatureService
    {
        JObject CreateNetworkInterfacesFeature(INetworkInterfacesDetails dto);
    }
}
