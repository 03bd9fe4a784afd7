/*
 * Maps collection-change actions to domain event actions: Add, Remove and Replace have matches,
 * while Move and Reset throw NotImplementedException naming the action.
 */
using System.Collections.Specialized;

namespace Ixdalin.Foundation.Domain.Events;

public static class NotifyCollectionChangedActionExtensions
{
    public static DomainEventAction ToDomainEventAction(this NotifyCollectionChangedAction action)
    {
        // No input produces DomainEventAction.Reset.
        return action switch
        {
            NotifyCollectionChangedAction.Add => DomainEventAction.Added,
            NotifyCollectionChangedAction.Remove => DomainEventAction.Removed,
            NotifyCollectionChangedAction.Replace => DomainEventAction.Changed,
            _ => throw new NotImplementedException($"{action}")
        };
    }
}
