/*
 * Change-event contracts for entities identified through an indexed identifier keyed by string.
 * The value variant adds a carried value, and its two-parameter form fixes that value to a
 * nullable object. Equality is declared against the base custom-id event.
 */
using Ixdalin.Foundation.Traits;

namespace Ixdalin.Foundation.Domain.Events;

public interface ICustomIdEntityChangedEvent<TObjectType, TEntityId> : IObjectChangedEvent<TObjectType>,
    IIndexedIdentifiable<string, TEntityId>, IEquatable<ICustomIdEntityChangedEvent<TObjectType, TEntityId>>
{
}

public interface ICustomIdEntityValueChangedEvent<TObjectType, TEntityId, TValue> :
    ICustomIdEntityChangedEvent<TObjectType, TEntityId>, IValueEvent<TValue>
{
}

public interface ICustomIdEntityValueChangedEvent<TObjectType, TEntityId> :
    ICustomIdEntityValueChangedEvent<TObjectType, TEntityId, object?>
{
}
