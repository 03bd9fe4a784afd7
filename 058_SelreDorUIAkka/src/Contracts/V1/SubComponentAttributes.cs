/*
 * Maps a sub-component's PackageName and ComponentName JSON fields onto Name and Component.
 */
using JetBrains.Annotations;
using Newtonsoft.Json;

namespace SelreDor.UI.Akka.Contracts.V1;

[PublicAPI]
internal record SubComponentAttributes
{
    [JsonProperty("PackageName")]
    public string? Name { get; set; }

    [JsonProperty("ComponentName")]
    public string? Component { get; set; }
}
