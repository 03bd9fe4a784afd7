/*
 * FeatureDefinition is a plain list of strings; FeatureProperties keeps a feature's property block
 * as free-form JSON through AdditionalProperties extension data.
 */
using System.Collections.ObjectModel;
using Newtonsoft.Json;

namespace DMS.Akka;

public sealed class FeatureDefinition : Collection<string>
{
}
public sealed class FeatureProperties
{
    private IDictionary<string, object> _additionalProperties = new Dictionary<string, object>();

    [JsonExtensionData]
    public IDictionary<string, object> AdditionalProperties
    {
        get => _additionalProperties;
        set => _additionalProperties = value;
    }
}
