/*
 * Small interfaces that objects combine to expose identity, typing, properties and events. Each
 * member only reads, except that a handler receives events and a provider can clear its events.
 */
namespace Ixdalin.Foundation.Traits;

public interface IIdentifiable<out TId>
{
    TId Id { get; }
}

public interface IIndexedIdentifiable<TKey, TId>
{
    /// <summary>
    /// The identifier may be a default KeyValue, which reports IsEmpty.
    /// </summary>
    KeyValue<TKey, TId> Identifier { get; }
}

public interface ITypedObject<out TObjectType>
{
    TObjectType ObjectType { get; }
}

public interface IDomainObject<out TStereoType, out TObjectType> : ITypedObject<TObjectType>
{
    TStereoType StereoType { get; }
}

/// <summary>
/// TCollection must be a read-only dictionary keyed by string with TValue values.
/// </summary>
public interface IReadOnlyPropertyContainer<TValue, out TCollection, TProperty>
    where TCollection : IReadOnlyDictionary<string, TValue>
{
    TCollection Properties { get; }
}

public interface IEventHandler<in TEvent>
{
    void HandleEvent(TEvent @event);
}

public interface IEventProvider<out TEvent>
{
    IEnumerable<TEvent> Events { get; }

    bool HasEvents { get; }

    void ClearEvents();
}
