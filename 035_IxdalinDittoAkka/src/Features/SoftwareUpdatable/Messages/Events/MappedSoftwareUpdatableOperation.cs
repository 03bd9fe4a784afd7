/*
 * Reports the result of mapping a software-updatable operation: one constructor hands the base
 * event a SoftwareUpdatableCommand outcome, the other an Exception, each with the correlation id.
 */
namespace Ixdalin.Ditto.Akka.Features.SoftwareUpdatable.Messages.Events;

using Ixdalin.Ditto.Akka.Features.SoftwareUpdatable.DTOs;
using Ixdalin.Ditto.Akka.Messages.Events.Contract;

public record MappedSoftwareUpdatableOperation :
  MappedEvent<SoftwareUpdatableCommand, Exception>
{
  public MappedSoftwareUpdatableOperation(Guid correlationId, SoftwareUpdatableCommand outcome) : base(
    correlationId, outcome)
  {
  }

  public MappedSoftwareUpdatableOperation(Guid correlationId,
    Exception error) : base(correlationId, error)
  {
  }
}
