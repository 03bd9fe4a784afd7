/*
 * Reports the result of mapping the installed-dependencies property: one constructor hands the
 * base event a PayloadDetails outcome, the other an Exception, each with the correlation id.
 */
namespace Ixdalin.Ditto.Akka.Features.SoftwareUpdatable.Messages.Events;

using Ixdalin.Ditto.Akka.DTO;
using Ixdalin.Ditto.Akka.Messages.Events.Contract;

public record MappedSoftwareUpdatableInstalledDependenciesProperty :
  MappedEvent<PayloadDetails, Exception>
{
  public MappedSoftwareUpdatableInstalledDependenciesProperty(Guid correlationId, PayloadDetails outcome) : base(
    correlationId, outcome)
  {
  }

  public MappedSoftwareUpdatableInstalledDependenciesProperty(Guid correlationId,
    Exception error) : base(correlationId, error)
  {
  }
}
