/*
 * Base for Ditto data objects, giving each a JObject conversion that drops null properties unless
 * another null handling is passed.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Ixdalin.Ditto.Akka.Payloads.Contract;

internal abstract class DittoDataType
{
    public JObject ToJObject(NullValueHandling nullHandling = NullValueHandling.Ignore)
    {
        return (JObject)JToken.FromObject(this, new JsonSerializer { NullValueHandling = nullHandling });
    }
}
