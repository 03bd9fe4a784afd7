/*
 * Declares the JSON-mapped fields of a package's display information: package and component names,
 * a signature and nested sub-component entries.
 */
using JetBrains.Annotations;
using Newtonsoft.Json;

namespace SelreDor.UI.Akka.Contracts.V1;

[PublicAPI]
internal partial record PackageDisplayInfoAttributes
{
    [JsonProperty("PackageName")]
    public string? Name { get; set; }

    [JsonProperty("ComponentName")]
    public string? Component { get; set; }

    [JsonProperty("Signature")]
    public string? Signature { get; set; }

    [JsonProperty("SubComponents")]
    public IEnumerable<SubComponentAttributes>? SubComponents { get; set; }
}
