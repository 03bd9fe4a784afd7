/*
 * JSON shape of one company entry; a missing "verified" field deserializes as false.
 */
using Newtonsoft.Json;

namespace Ixdalin.RemotePortal.Akka.Http.Payloads;

public class CompanyPayload
{
    [JsonProperty("remoteId")]
    public string? RemoteId { get; set; }

    [JsonProperty("name")]
    public string? Name { get; set; }

    [JsonProperty("role")]
    public string? Role { get; set; }

    [JsonProperty("verified")]
    public bool Verified { get; set; }
}
