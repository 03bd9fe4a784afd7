/*
 * Base change event holding an object type, an action and a property name, with value equality
 * over those three. Its hash is cached in a protected slot that derived events overwrite with
 * their own combination. The non-generic form uses a string object type.
 */
using Ixdalin.Foundation.Traits;

namespace Ixdalin.Foundation.Domain.Events;

[Serializable]
public class ObjectChangedEvent : ObjectChangedEvent<string>, IObjectChangedEvent
{
    public ObjectChangedEvent(string objectType, DomainEventAction action, string propertyName) : base(objectType,
        action,
        propertyName)
    {
    }
}

[Serializable]
public class ObjectChangedEvent<TObjectType> : IObjectChangedEvent<TObjectType>
{
    public ObjectChangedEvent(TObjectType objectType, DomainEventAction action, string propertyName)
    {
        ObjectType = objectType.ThrowIfNull(nameof(objectType));
        Action = action;
        PropertyName = propertyName.ThrowIfNullOrEmpty(nameof(propertyName));
    }

    #region IObjectChangedEvent<TObjectType> Members

    public DomainEventAction Action { get; }

    public override bool Equals(object? obj)
    {
        return obj is IObjectChangedEvent<TObjectType> other && Equals(other);
    }

    public bool Equals(IObjectChangedEvent<TObjectType>? other)
    {
        // String Equals is ordinal and case-sensitive, so property names that differ only in case
        // make different events.
        if (other != null)
            if (ObjectType!.Equals(other.ObjectType))
                if (Action.Equals(other.Action))
                    if (PropertyName.Equals(other.PropertyName))
                        return true;
        return false;
    }

    public override int GetHashCode()
    {
        if (HashCode == 0)
            HashCode = System.HashCode.Combine(ObjectType, Action, PropertyName);
        return HashCode;
    }

    #endregion

    /// <summary>
    /// Inside these classes the name HashCode refers to this property, which is why the
    /// System.HashCode struct is written fully qualified; 0 means not yet computed.
    /// </summary>
    protected int HashCode { get; set; }

    public TObjectType ObjectType { get; }

    public string PropertyName { get; }

    public override string ToString()
    {
        return $"ObjectId: {ObjectType}, Action; {Action}, PropertyId: {PropertyName}";
    }
}
