/*
 * Two JSON message envelopes with topic, path, value and headers. They differ only in the type of
 * value: a JSON object in one and a plain string in the other.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Ixdalin.Ditto.Akka.Payloads
{
    internal class DittoPayload
    {
        [JsonProperty("topic")]
        public string Topic { get; set; }
        [JsonProperty("path")]
        public string Path { get; set; }

        [JsonProperty("value")]
        public JObject Value { get; set; }

        /// <summary>
        /// Headers are get-only and start as an empty object, so callers add entries to this
        /// instance instead of assigning a new one.
        /// </summary>
        [JsonProperty("headers")]
        public JObject Headers { get; } = new JObject();
    }

    internal class DittoPrimitivePayload
    {
        [JsonProperty("topic")]
        public string Topic { get; set; }
        [JsonProperty("path")]
        public string Path { get; set; }
        [JsonProperty("value")]
        public string Value { get; set; }
        [JsonProperty("headers")]
        public JObject Headers { get; } = new JObject();
    }
}
