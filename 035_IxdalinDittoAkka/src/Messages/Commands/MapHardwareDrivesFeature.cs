/*
 * Wraps a thing id, HardwareDrivesDetails and a DittoCommand in a typed payload whose RequestorId
 * comes from Guid.NewGuid().
 */
using Ixdalin.Ditto.Akka.DTO;

namespace Ixdalin.Ditto.Akka.Messages.Commands;

public record MapHardwareDrivesFeature : MapDittoProtocolPayload<HardwareDrivesDetails>
{
    public MapHardwareDrivesFeature(string thingId, HardwareDrivesDetails featureInfo, DittoCommand command) : base(thingId, featureInfo, command) { }
}
