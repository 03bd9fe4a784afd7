/*
 * Json.NET shape of a connection message; Connected is nullable so that a missing or null
 * "connected" value can be detected.
 */
using Newtonsoft.Json;

namespace Ixdalin.BelraRo.Akka.Features.Provisioning.Payloads;

internal sealed class ConnectionPayload
{
    [JsonProperty("connected")]
    public bool? Connected { get; set; }

    [JsonProperty("timestamp")]
    public long Timestamp { get; set; }

    [JsonProperty("cause")]
    public string? Cause { get; set; }
}
