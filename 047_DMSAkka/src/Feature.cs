/*
 * A single feature as free-form JSON: Json.NET routes all its properties through
 * AdditionalProperties both ways.
 */
using Newtonsoft.Json;

namespace DMS.Akka;

public sealed class Feature
{
    private IDictionary<string, object> _additionalProperties = new Dictionary<string, object>();

    [JsonExtensionData]
    public IDictionary<string, object> AdditionalProperties
    {
        get => _additionalProperties;
        set => _additionalProperties = value;
    }
    
}
