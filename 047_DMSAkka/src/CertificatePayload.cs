/*
 * JSON body with a certificate string and its list of mode names.
 */
using Newtonsoft.Json;

namespace DMS.Akka;

public sealed record CertificatePayload
{
    [JsonProperty("certificate")]
    public string Certifcate { get; set; }
    [JsonProperty("modes")]
    public string[] Modes { get; set; }
}
