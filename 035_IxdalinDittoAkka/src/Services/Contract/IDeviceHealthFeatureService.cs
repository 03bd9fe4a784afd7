/*
 * Contract for device health data: feature and active sensor details become JSON objects, while
 * provider state and last ping become plain string values.
 */
using Ixdalin.Ditto.Akka.DTO.Interface;
using Newtonsoft.Json.Linq;

namespace Ixdalin.Ditto.Akka.Services.Contract
{
    public interface IDeviceHealthFeatureService
    {
        JObject CreateDeviceHealthFeature(IHealthProviderDetails dto);
        JObject CreateActiveSensorProperty(IActiveSensorDetails dto);
        string CreateProviderStateProperty(IProviderStateDetails dto);
        string CreateProviderLastPingProperty(IProviderPingDetails dto);
    }
}
