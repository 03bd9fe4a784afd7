/*
 * Payload for LastOperationDetails that is kept as a separate record from the failed-operation
 * variant so it can be matched on separately.
 */
using Ixdalin.Ditto.Akka.DTO;

namespace Ixdalin.Ditto.Akka.Messages.Commands;

public record MapSoftwareUpdatableLastOperationProperty : MapDittoProtocolPayload<LastOperationDetails>
{
    public MapSoftwareUpdatableLastOperationProperty(string thingId, LastOperationDetails propertyInfo, DittoCommand command) : base(thingId, propertyInfo, command) { }
}
