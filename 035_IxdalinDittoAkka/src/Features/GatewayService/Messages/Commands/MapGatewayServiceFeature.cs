/*
 * Command asking for the gateway service feature of one thing and provider to be mapped, with its
 * details copied into a read-only dictionary.
 */
using Akka.Util;
using Ixdalin.Ditto.Akka.Messages.Commands.Contract;
using Ixdalin.Ditto.Akka.Services.Contract;

namespace Ixdalin.Ditto.Akka.Features.GatewayService.Messages.Commands;

public record MapGatewayServiceFeature : MapToDittoWithProviderId, IEquatable<MapGatewayServiceFeature>
{
    private readonly IReadOnlyDictionary<string, string> _details;

    public MapGatewayServiceFeature(Guid correlationId, string thingId, DittoCommand command, string providerId, IEnumerable<KeyValuePair<string, string>> details) : base(correlationId, thingId, command, providerId)
    {
        ArgumentNullException.ThrowIfNull(details);

        // Copying detaches the message from the caller's collection; a duplicate key makes
        // ToDictionary throw ArgumentException.
        _details = details.ToDictionary(kvp => kvp.Key, kvp => kvp.Value).AsReadOnly();
    }

    public IReadOnlyDictionary<string, string> Details => _details;
}
