/*
 * Contract for events that expose which DomainEventAction they report.
 */
namespace Ixdalin.Foundation.Domain.Events;

public interface IDomainActionEvent
{
    DomainEventAction Action { get; }
}
