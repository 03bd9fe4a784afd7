/*
 * Builds a Ditto payload string for a thing, command and path, with the value given either as a
 * JSON object or as a plain string.
 */
using Newtonsoft.Json.Linq;

namespace Ixdalin.Ditto.Akka.Services.Contract
{
    public interface IDittoConverter
    {
        string ConvertToDittoPayload(string thingId, DittoCommand command, string path, JObject value);
        string ConvertToDittoPayload(string thingId, DittoCommand command, string path, string value);
    }
}
