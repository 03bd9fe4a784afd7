/*
 * Newtonsoft.Json shape of a licence document: flat string fields plus nested software-version and
 * OEM objects, with each JSON key named explicitly by attribute.
 */
using Newtonsoft.Json;

namespace DIP.Akka.Features.GARTEVO.Payloads;

internal sealed class GARTEVOLicensePayload
{
    [JsonProperty("LockingCode")]
    public string LockingCode { get; set; }

    [JsonProperty("ProductFamily")]
    public string ProductFamily { get; set; }

    [JsonProperty("ProductSubFamily")]
    public string ProductSubFamily { get; set; }

    [JsonProperty("SoftwareVersion")]
    public SoftwareVersionPayload SoftwareVersion { get; set; }

    [JsonProperty("OemInformation")]
    public OemInformationPayload OemInformation { get; set; }
}
