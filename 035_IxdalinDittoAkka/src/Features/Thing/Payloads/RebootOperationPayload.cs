/*
 * Target type for reading the JSON "time" value of a reboot operation.
 */
using Newtonsoft.Json;

namespace Ixdalin.Ditto.Akka.Features.Thing.Payloads;

internal sealed class RebootOperationPayload
{
    /// <summary>
    /// The JSON key is "time", while the property is named Time.
    /// </summary>
    [JsonProperty("time")]
    public ushort Time
    {
        get;
        set;
    }
}
