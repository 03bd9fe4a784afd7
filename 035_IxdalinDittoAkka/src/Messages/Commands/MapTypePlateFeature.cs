using Ixdalin.Ditto.Akka.DTO;

namespace Ixdalin.Ditto.Akka.Messages.Commands;

/// <summary>
/// Wraps HardwareDetails with a thing id and DittoCommand, and the base constructor generates its
/// RequestorId.
/// </summary>
public record MapTypePlateFeature : MapDittoProtocolPayload<HardwareDetails>
{
    public MapTypePlateFeature(string thingId, HardwareDetails featureInfo, DittoCommand command) : base(thingId, featureInfo, command) { }
}
