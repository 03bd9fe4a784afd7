/*
 * Base properties section of a function block, with its status serialized under "status".
 */
using Newtonsoft.Json;

namespace Ixdalin.Ditto.Akka.Payloads.Contract;

internal abstract class DittoProperties
{
    [JsonProperty("status")]
    public DittoStatus? Status { get; set; }
}
