/*
 * Object-change events that also carry an entity id. The value variant adds a typed value, and its
 * two-parameter form fixes the value type to a nullable object.
 */
namespace Ixdalin.Foundation.Domain.Events;

public interface IEntityChangedEvent<TObjectType, TEntityId> : IObjectChangedEvent<TObjectType>,
    IEntityIdEvent<TEntityId>
{
}

public interface IEntityValueChangedEvent<TObjectType, TEntityId, TValue> : IEntityChangedEvent<TObjectType, TEntityId>,
    IValueEvent<TValue>
{
}

public interface IEntityValueChangedEvent<TObjectType, TEntityId> : IEntityValueChangedEvent<TObjectType, TEntityId, object?>
{
}
