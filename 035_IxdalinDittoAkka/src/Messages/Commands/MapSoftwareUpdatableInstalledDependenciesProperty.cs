/*
 * Carries SoftwareInstalledDetails, and the thing id, info and command all pass through the base
 * constructor's ThrowIf checks before being stored.
 */
using Ixdalin.Ditto.Akka.DTO;

namespace Ixdalin.Ditto.Akka.Messages.Commands;

public record MapSoftwareUpdatableInstalledDependenciesProperty : MapDittoProtocolPayload<SoftwareInstalledDetails>
{
    public MapSoftwareUpdatableInstalledDependenciesProperty(string thingId, SoftwareInstalledDetails propertyInfo, DittoCommand command) : base(thingId, propertyInfo, command) { }
}
