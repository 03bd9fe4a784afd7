/*
 * Reports the result of mapping the last-failed-operation property: one constructor hands the base
 * event a PayloadDetails outcome, the other an Exception, each with the correlation id.
 */
namespace Ixdalin.Ditto.Akka.Features.SoftwareUpdatable.Messages.Events;

using Ixdalin.Ditto.Akka.DTO;
using Ixdalin.Ditto.Akka.Messages.Events.Contract;

public record MappedSoftwareUpdatableLastFailedOperationProperty :
  MappedEvent<PayloadDetails, Exception>
{
  public MappedSoftwareUpdatableLastFailedOperationProperty(Guid correlationId, PayloadDetails outcome) : base(
    correlationId, outcome)
  {
  }

  public MappedSoftwareUpdatableLastFailedOperationProperty(Guid correlationId,
    Exception error) : base(correlationId, error)
  {
  }
}
