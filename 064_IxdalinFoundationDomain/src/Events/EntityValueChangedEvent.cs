/*
 * Entity change events carrying a property value. The two-parameter form fixes the value type to
 * object? and is the event GenericEntity queues for each property change.
 */
using Ixdalin.Foundation.Traits;

namespace Ixdalin.Foundation.Domain.Events;

[Serializable]
public class EntityValueChangedEvent<TObjectType, TEntityId> :
    EntityValueChangedEvent<TObjectType, TEntityId, object?>, IEntityValueChangedEvent<TObjectType, TEntityId>
{
    public EntityValueChangedEvent(TObjectType objectType, TEntityId entityId, DomainEventAction action,
        string propertyName, object? value) : base(objectType, entityId, action, propertyName, value)
    {
    }
}

[Serializable]
public class EntityValueChangedEvent<TObjectType, TEntityId, TValue> :
    EntityChangedEvent<TObjectType, TEntityId>, IEntityValueChangedEvent<TObjectType, TEntityId, TValue>,
    IEquatable<IEntityValueChangedEvent<TObjectType, TEntityId, TValue>>
{
    #region Constructor

    public EntityValueChangedEvent(TObjectType objectType, TEntityId entityId, DomainEventAction action,
        string propertyName, TValue value) : base(objectType, entityId, action, propertyName)
    {
        // Value is stored as given, so null is accepted although the entity id is guarded.
        Value = value;
    }

    #endregion

    #region IValueEvent<TValue> Members

    public TValue Value { get; }

    #endregion

    #region IEquatable<IEntityValueChangedEvent<TObjectType, TEntityId, TValue>> Members

    public override bool Equals(object? obj)
    {
        return obj is IEntityValueChangedEvent<TObjectType, TEntityId, TValue> other && Equals(other);
    }

    public bool Equals(IEntityValueChangedEvent<TObjectType, TEntityId, TValue>? other)
    {
        // Base equality runs first and returns false for null, so other!.Value is only read for a
        // non-null argument; values then match through EqualityComparer<TValue>.Default, where two
        // nulls are equal.
        return base.Equals(other) && EqualityComparer<TValue>.Default.Equals(Value, other!.Value);
    }

    public override int GetHashCode()
    {
        // A combined hash of 0 is not kept, so such an event recomputes its hash on every call.
        if (HashCode == 0)
            HashCode = System.HashCode.Combine(ObjectType, Action, EntityId, PropertyName, Value);
        return HashCode;
    }

    public override string ToString()
    {
        return $"ObjectId: {ObjectType}, EntityId: {EntityId}, Action; {Action}, PropertyId: {PropertyName}, Value:{Value}";
    }

    #endregion
}
