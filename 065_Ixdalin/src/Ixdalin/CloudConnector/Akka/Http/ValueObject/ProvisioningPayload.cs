/*
 * Single-field request body whose callback URL is written under the JSON key "callback".
 */
using Newtonsoft.Json;

namespace Ixdalin.CloudConnector.Akka.Http.ValueObject
{
    public record ProvisioningPayload
    {
        public ProvisioningPayload(string callback)
        {
            Callback = callback;
        }

        /// <summary>
        /// The callback url
        /// </summary>
        [JsonProperty("callback")]
        public string Callback { get; set; }
    }
}
