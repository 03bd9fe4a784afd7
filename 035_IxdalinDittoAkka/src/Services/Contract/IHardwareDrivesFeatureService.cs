/*
 * Contract that turns hardware drive details into a drives feature JSON object.
 */
using Ixdalin.Ditto.Akka.DTO.Interface;
using Newtonsoft.Json.Linq;

namespace Ixdalin.Ditto.Akka.Services.Contract
{
    public interface IHardwareDrivesFeatureService
    {
        JObject CreateHardDrivesFeature(IHardwareDrivesDetails dto);
    }
}
