/*
 * Builds the gateway service feature JSON from a details dictionary by filling a
 * GatewayServicePayload and converting it to a JObject, asking for null values to be ignored.
 */
using Ixdalin.Ditto.Akka.Features.GatewayService.Payloads;
using Ixdalin.Ditto.Akka.ValueObject.Contract;
using Newtonsoft.Json.Linq;

namespace Ixdalin.Ditto.Akka.Features.GatewayService.ValueObject;

internal sealed class GatewayServiceSummary : IPayload<JObject>
{
    public GatewayServiceSummary(IReadOnlyDictionary<string, string> details)
    {
        // Copies into a mutable dictionary because the payload expects IDictionary.
        Details = details.ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
    }

    public IDictionary<string, string> Details { get; }

    public JObject CreatePayload()
    {
        var payload = new GatewayServicePayload(Details);
        return payload.ToJObject(Newtonsoft.Json.NullValueHandling.Ignore);
    }
}
