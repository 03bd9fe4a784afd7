/*
 * Uses the same LastOperationDetails as MapSoftwareUpdatableLastOperationProperty, so receivers
 * tell the two apart by record type, not payload type.
 */
using Ixdalin.Ditto.Akka.DTO;

namespace Ixdalin.Ditto.Akka.Messages.Commands;

public record MapSoftwareUpdatableLastFailedOperationProperty : MapDittoProtocolPayload<LastOperationDetails>
{
    public MapSoftwareUpdatableLastFailedOperationProperty(string thingId, LastOperationDetails propertyInfo, DittoCommand command) : base(thingId, propertyInfo, command) { }
}
