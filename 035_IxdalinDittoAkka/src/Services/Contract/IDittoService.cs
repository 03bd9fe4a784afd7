/*
 * Builds a Ditto payload from thing id, command and feature path; one overload takes a JSON object
 * value, the other a plain string.
 */
using Ixdalin.Ditto.Akka.DTO.Interface;
using Newtonsoft.Json.Linq;

namespace Ixdalin.Ditto.Akka.Services.Contract
{
    public interface IDittoService
    {
        IPayload CreateDittoPayload(string thingId, DittoCommand command, string featurePath, JObject feature);
        IPayload CreateDittoPayload(string thingId, DittoCommand command, string featurePath, string value);
    }
}
