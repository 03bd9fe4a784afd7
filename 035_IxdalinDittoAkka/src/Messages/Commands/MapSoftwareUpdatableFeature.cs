/*
 * Typed payload for SoftwareDetails, where callers cannot pass a RequestorId because the base
 * constructor generates one.
 */
using Ixdalin.Ditto.Akka.DTO;

namespace Ixdalin.Ditto.Akka.Messages.Commands;

public record MapSoftwareUpdatableFeature : MapDittoProtocolPayload<SoftwareDetails>
{
    public MapSoftwareUpdatableFeature(string thingId, SoftwareDetails featureInfo, DittoCommand command) : base(thingId, featureInfo, command) { }
}
