/*
 * Change event identified by a plain entity id rather than a key/value identifier; equality and
 * the cached hash add EntityId to the base fields.
 */
using Ixdalin.Foundation.Traits;

namespace Ixdalin.Foundation.Domain.Events;

[Serializable]
public class EntityChangedEvent<TObjectType, TEntityId> : ObjectChangedEvent<TObjectType>,
    IEntityChangedEvent<TObjectType, TEntityId>, IEquatable<IEntityChangedEvent<TObjectType, TEntityId>>
{
    #region Constructor

    public EntityChangedEvent(TObjectType objectType, TEntityId entityId, DomainEventAction action,
        string propertyName) : base(objectType, action, propertyName)
    {
        EntityId = entityId.ThrowIfNull(nameof(entityId));
    }

    #endregion

    #region IEntityIdEvent<TEntityId> Members

    public TEntityId EntityId { get; }

    #endregion

    #region IEquatable<IEntityChangedEvent<TObjectType,TEntityId>> Members

    public override bool Equals(object? obj)
    {
        return obj is IEntityChangedEvent<TObjectType, TEntityId> other && Equals(other);
    }

    public bool Equals(IEntityChangedEvent<TObjectType, TEntityId>? other)
    {
        // The cast binds the call to the base Equals(IObjectChangedEvent) overload, which compares
        // object type, action and property name and returns false for null.
        return base.Equals((IObjectChangedEvent<TObjectType>?)other) && EntityId!.Equals(other!.EntityId);
    }

    public override int GetHashCode()
    {
        // Same shared HashCode slot as the base, filled with a combination that adds EntityId.
        if (HashCode == 0)
            HashCode = System.HashCode.Combine(ObjectType, Action, EntityId, PropertyName);
        return HashCode;
    }

    #endregion

    public override string ToString()
    {
        return $"ObjectId: {ObjectType}, EntityId: {EntityId}, Action; {Action}, PropertyId: {PropertyName}";
    }
}
