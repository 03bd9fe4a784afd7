/*
 * Contract for software update data: one method parses raw bytes into an operation result, and the
 * others build feature or status property JSON from details.
 */
using Ixdalin.Ditto.Akka.DTO.Interface;
using Newtonsoft.Json.Linq;

namespace Ixdalin.Ditto.Akka.Services.Contract
{
    public interface ISoftwareUpdatableFeatureService
    {
        ISoftwareUpdatableOperationResult GetSoftwareUpdatableOperationValues(byte[] content);
        JObject CreateSoftwareUpdatableFeature(ISoftwareDetails dto);
        JObject CreateInstalledDependenciesProperty(ISoftwareInstalledDetails dto);
        JObject CreateLastOperationProperty(ILastOperationDetails dto);
    }
}
