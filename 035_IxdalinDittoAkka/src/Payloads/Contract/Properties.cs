/*
 * Abstract properties block that holds one feature status, written under the key status.
 */
using Newtonsoft.Json;

namespace Ixdalin.Ditto.Akka.Payloads.Contract
{
    internal abstract class Properties
    {
        [JsonProperty("status")]
        public Status Status { get; set; }
    }
}
