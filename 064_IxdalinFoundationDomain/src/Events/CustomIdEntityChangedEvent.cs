/*
 * Immutable change event that adds a validated key/value identifier to the object type, action and
 * property name of ObjectChangedEvent, and brings that identifier into equality and the cached
 * hash.
 */
namespace Ixdalin.Foundation.Domain.Events;

[Serializable]
public class CustomIdEntityChangedEvent<TObjectType, TEntityId> : ObjectChangedEvent<TObjectType>,
    ICustomIdEntityChangedEvent<TObjectType, TEntityId>
{
    public CustomIdEntityChangedEvent(TObjectType objectType, KeyValue<string, TEntityId> identifier,
        DomainEventAction action, string propertyName) : base(objectType, action, propertyName)
    {
        // Any failed check throws ArgumentNullException, even when only the key is empty.
        if (!IsValid(identifier)) throw new ArgumentNullException(nameof(identifier));
        Identifier = identifier;
    }

    #region ICustomIdEntityChangedEvent<TObjectType, TEntityId> Members

    public KeyValue<string, TEntityId> Identifier { get; }

    #endregion

    #region IEquatable<ICustomIdEntityChangedEvent<TObjectType,TEntityId>> Members

    public override bool Equals(object? obj)
    {
        return obj is ICustomIdEntityChangedEvent<TObjectType, TEntityId> other && Equals(other);
    }

    public bool Equals(ICustomIdEntityChangedEvent<TObjectType, TEntityId>? other)
    {
        // Both base Equals overloads return false for null, so other! is only reached with a
        // non-null argument.
        return base.Equals(other) && Identifier.Equals(other!.Identifier);
    }

    public override int GetHashCode()
    {
        if (HashCode == 0)
            HashCode = System.HashCode.Combine(ObjectType, Action, Identifier, PropertyName);
        return HashCode;
    }

    #endregion

    /// <summary>
    /// Rejects an empty KeyValue, a null or empty key, and a null value; for a value-type TEntityId
    /// the last check always passes.
    /// </summary>
    protected static bool IsValid(KeyValue<string, TEntityId> identifier)
    {
        return !identifier.IsEmpty && 
               !string.IsNullOrEmpty(identifier.Key) && 
               identifier.Value != null;
    }

    public override string ToString()
    {
        return $"ObjectType: {ObjectType}, Identifier: {Identifier}, Action; {Action}, PropertyName: {PropertyName}";
    }
}
