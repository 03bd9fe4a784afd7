/*
 * Holds raw byte content, and its base constructor assigns a new Guid as RequestorId.
 */
namespace Ixdalin.Ditto.Akka.Messages.Commands;

public record MapSoftwareUpdatableOperationInfo : MapDittoInfo
{
    public MapSoftwareUpdatableOperationInfo(byte[] content) : base(content) { }
}
