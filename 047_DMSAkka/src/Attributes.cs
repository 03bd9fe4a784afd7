/*
 * Holds attributes as free-form JSON: Json.NET reads every property into AdditionalProperties and
 * writes them back flat.
 */
using Newtonsoft.Json;

namespace DMS.Akka;

public sealed class Attributes
{
    private IDictionary<string, object> _additionalProperties = new Dictionary<string, object>();

    [JsonExtensionData]
    public IDictionary<string, object> AdditionalProperties
    {
        get => _additionalProperties;
        set => _additionalProperties = value;
    }
}
