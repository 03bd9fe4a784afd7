/*
 * Kinds of change a domain event reports: added, changed, removed or reset.
 */
namespace Ixdalin.Foundation.Domain.Events;

public enum DomainEventAction
{
    Added,
    Changed,
    Removed,
    Reset
}
