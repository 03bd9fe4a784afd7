/*
 * Wraps a feature update into a serialised Ditto payload. The topic template's {ThingID}
 * placeholder is filled from the thing ID, and path and value are copied, with null inputs
 * replaced by empty defaults. One overload carries a JSON object value and the other a plain
 * string. Both serialise with nulls included and wrap the resulting JSON text in a DTO.
 */
using Ixdalin.Ditto.Akka.DTO;
using Ixdalin.Ditto.Akka.DTO.Interface;
using Ixdalin.Ditto.Akka.Payloads;
using Ixdalin.Ditto.Akka.Services.Contract;
using Ixdalin.Foundation;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Ixdalin.Ditto.Akka.Services
{
    public class DittoService : IDittoService
    {
        public IPayload CreateDittoPayload(string thingId, DittoCommand command, string featurePath, JObject feature)
        {
            // Colons in the thing ID become slashes, so "ns:device1" fills {ThingID} as
            // "ns/device1". A null ID simply removes the placeholder, and a null command gives an
            // empty topic.
            return new DTO.DittoPayload(new Payloads.DittoPayload
            {
                Topic = command == null ? string.Empty : thingId == null ? command.Topic.Replace("{ThingID}", string.Empty)
                        : command.Topic.Replace("{ThingID}", thingId.Replace(":", "/")),
                Path = featurePath == null ? string.Empty : featurePath,
                Value = feature == null ? new JObject() : feature
            }.ToJObject(NullValueHandling.Include).ToString());
        }

        public IPayload CreateDittoPayload(string thingId, DittoCommand command, string featurePath, string value)
        {
            return new DTO.DittoPayload(new DittoPrimitivePayload
            {
                Topic = command == null ? string.Empty : thingId == null ? command.Topic.Replace("{ThingID}", string.Empty)
                        : command.Topic.Replace("{ThingID}", thingId.Replace(":", "/")),
                Path = featurePath == null ? string.Empty : featurePath,
                Value = value == null ? string.Empty : value
            }.ToJObject(NullValueHandling.Include).ToString());
        }
    }
}
