/*
 * Has the same shape for NetworkInterfacesDetails, and the base constructor gives each instance
 * its own new Guid as RequestorId.
 */
using Ixdalin.Ditto.Akka.DTO;

namespace Ixdalin.Ditto.Akka.Messages.Commands;

public record MapNetworkInterfaceFeature : MapDittoProtocolPayload<NetworkInterfacesDetails>
{
    public MapNetworkInterfaceFeature(string thingId, NetworkInterfacesDetails featureInfo, DittoCommand command) : base(thingId, featureInfo, command) { }
}
