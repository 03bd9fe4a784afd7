/*
 * Contract that builds the type plate feature JSON from hardware details.
 */
using Ixdalin.Ditto.Akka.DTO.Interface;
using Newtonsoft.Json.Linq;

namespace Ixdalin.Ditto.Akka.Services.Contract
{
    public interface ITypePlateFeatureService
    {
        JObject CreateTypePlateFeature(IHardwareDetails dto);
    }
}
