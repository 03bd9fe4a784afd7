/*
 * Object model for the gateway service feature body: an empty definition, and properties whose
 * status holds the gateway details, serialized under "details".
 */
using Ixdalin.Ditto.Akka.Payloads.Contract;
using Newtonsoft.Json;

namespace Ixdalin.Ditto.Akka.Features.GatewayService.Payloads;

internal sealed class GatewayServicePayload : DittoFunctionBlock
{
    public GatewayServicePayload(IDictionary<string, string> details)
    {
        // Set to an empty collection so the feature carries no definition entries.
        this.Definition = [];

        this.Properties = new GatewayServiceProperties()
        {
            Status = new GatewayServiceStatus()
            {
                Details = details,
            },
        };
    }
}

internal sealed class GatewayServiceProperties : DittoProperties
{
    // Will only add gateway details at present, so no additional properties.
}

internal sealed class GatewayServiceStatus : DittoStatus
{
    [JsonProperty("details")]
    public required IDictionary<string, string> Details { get; set; }
}
