/*
 * Immutable event message carrying only a correlation Guid, compared by value.
 */
namespace SelreDor.UI.Akka.Features.Installation.Messages.Events;

public record InstallationFinished(Guid CorrelationId);
