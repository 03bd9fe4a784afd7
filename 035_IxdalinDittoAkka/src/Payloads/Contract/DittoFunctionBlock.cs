/*
 * Base for Ditto function blocks with a definition list and properties, convertible to a JObject
 * that omits nulls by default.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Ixdalin.Ditto.Akka.Payloads.Contract;

internal abstract class DittoFunctionBlock
{
    [JsonProperty("definition")]
    public IEnumerable<string>? Definition { get; set; }

    [JsonProperty("properties")]
    public DittoProperties? Properties { get; set; }

    /// <summary>
    /// Newtonsoft calls this by naming convention, so an empty definition list is left out rather
    /// than written as [].
    /// </summary>
    public bool ShouldSerializeDefinition()
    {
        return Definition != null && Definition.Any();
    }

    public JObject ToJObject(NullValueHandling nullHandling = NullValueHandling.Ignore)
    {
        return (JObject)JToken.FromObject(this, new JsonSerializer { NullValueHandling = nullHandling });
    }
}
