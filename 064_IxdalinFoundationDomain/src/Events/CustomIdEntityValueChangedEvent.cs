/*
 * Change events that carry a property value along with the custom identifier. The two-parameter
 * class fixes the value type to object? and only forwards its arguments to the three-parameter
 * one.
 */
namespace Ixdalin.Foundation.Domain.Events;

[Serializable]
public class CustomIdEntityValueChangedEvent<TObjectType, TEntityId> :
    CustomIdEntityValueChangedEvent<TObjectType, TEntityId, object?>, ICustomIdEntityValueChangedEvent<TObjectType,
        TEntityId>
{
    public CustomIdEntityValueChangedEvent(TObjectType objectType, KeyValue<string, TEntityId> identifier,
        DomainEventAction action, string propertyName, object? value) : base(objectType, identifier, action,
        propertyName, value)
    {
    }
}

[Serializable]
public class CustomIdEntityValueChangedEvent<TObjectType, TEntityId, TValue> :
    CustomIdEntityChangedEvent<TObjectType, TEntityId>, ICustomIdEntityValueChangedEvent<TObjectType, TEntityId, TValue>,
    IEquatable<IEntityValueChangedEvent<TObjectType, TEntityId, TValue>>
{
    public CustomIdEntityValueChangedEvent(TObjectType objectType, KeyValue<string, TEntityId> identifier,
        DomainEventAction action,
        string propertyName,
        TValue value) : base(objectType, identifier, action, propertyName)
    {
        // Value is stored as given, so null or default values are accepted while the identifier is
        // guarded.
        Value = value;
    }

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
        // Values are compared with EqualityComparer<TValue>.Default, so an IEquatable<TValue>
        // implementation is used when present and two null values count as equal.
        return base.Equals(other) && EqualityComparer<TValue>.Default.Equals(Value, other!.Value);
    }

    public override int GetHashCode()
    {
        // Writes to the HashCode slot shared with the base classes, here with Value added; a
        // combined result of 0 is not kept, so it is recomputed on every call.
        if (HashCode == 0)
            HashCode = System.HashCode.Combine(ObjectType, Action, Identifier, PropertyName, Value);
        return HashCode;
    }

    public override string ToString()
    {
        return
            $"ObjectType: {ObjectType}, Identifier: {Identifier}, Action; {Action}, PropertyName: {PropertyName}, Value:{Value}";
    }

    #endregion
}
