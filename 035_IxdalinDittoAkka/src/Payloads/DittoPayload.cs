using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Ixdalin.Ditto.Akka.Payloads;

/// <summary>
/// Envelope sent to Ditto, made of headers, topic, path and value.
/// </summary>
internal class DittoPayload<T>
{
    /// <summary>
    /// Response-required is always false here, so no reply is asked for.
    /// </summary>
    [JsonProperty("headers")]
    public HeaderPayload Headers { get; } = new() { ResponseRequired = false };

    /// <remarks>> Ditto message topic where {thingId} placeholder will be replaced by actual thingId.</remarks>
    [JsonProperty("topic")]
    public string? Topic { get; set; }
    
    /// <remarks>> Ditto message path where feature data shall write.</remarks>
    [JsonProperty("path")]
    public string? Path { get; set; }

    /// <remarks>>> Ditto message payload.</remarks>
    [JsonProperty("value")]
    public T Value { get; set; } = default!;

    public JObject ToJObject()
    {
        // Nulls are included, so a null topic or path still appears as an explicit JSON null.
        return (JObject)JToken.FromObject(this, new JsonSerializer { NullValueHandling = NullValueHandling.Include });
    }
}

internal class HeaderPayload
{
    [JsonProperty("response-required")]
    public bool ResponseRequired { get; set; }
}
