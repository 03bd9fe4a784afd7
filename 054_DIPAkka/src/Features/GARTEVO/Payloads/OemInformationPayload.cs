/*
 * JSON shape of the OEM block inside a licence: manufacturer and model strings.
 */
using Newtonsoft.Json;

namespace DIP.Akka.Features.GARTEVO.Payloads;

internal sealed class OemInformationPayload
{
    [JsonProperty("Manufacturer")]
    public string Manufacturer { get; set; }

    [JsonProperty("Model")]
    public string Model { get; set; }
}
