/*
 * Json.NET shape of a provisioning response; each field stays null when its key is absent from the
 * JSON.
 */
using Newtonsoft.Json;

namespace Ixdalin.BelraRo.Akka.Features.Provisioning.Payloads;

internal sealed class ResponsePayload
{
    [JsonProperty("deviceId")]
    public string? DeviceId { get; set; }

    [JsonProperty("policyId")]
    public string? PolicyId { get; set; }

    [JsonProperty("tenantId")]
    public string? TenantId { get; set; }
}
