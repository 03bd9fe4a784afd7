/*
 * JSON shape of a licence's software version as six integer parts; a key absent from the JSON
 * leaves its property at the default of zero.
 */
using Newtonsoft.Json;

namespace DIP.Akka.Features.GARTEVO.Payloads;

internal sealed class SoftwareVersionPayload
{
    [JsonProperty("Major")]
    public int Major { get; set; }

    [JsonProperty("Minor")]
    public int Minor { get; set; }

    [JsonProperty("Build")]
    public int Build { get; set; }

    [JsonProperty("Revision")]
    public int Revision { get; set; }

    [JsonProperty("MajorRevision")]
    public int MajorRevision { get; set; }

    [JsonProperty("MinorRevision")]
    public int MinorRevision { get; set; }
}
