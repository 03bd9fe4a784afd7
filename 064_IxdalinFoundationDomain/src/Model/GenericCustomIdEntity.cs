/*
 * Entity with a stereotype, an object type, a key/value identifier and a property collection,
 * whose changes it turns into notifications and queued events. The constructor subscribes to the
 * collection's CollectionChanged. For an add, remove or replace, OnCollectionChanged raises
 * PropertyChanged with the property key and then calls the OnPropertyChangedAction hook. The
 * three-parameter class overrides that hook to queue a CustomIdEntityValueChangedEvent, and its
 * HandleEvent queues events passed in from outside. Queued events stay in a lazily created list
 * until a caller drains them through Events and ClearEvents.
 */
using System.Collections.Specialized;
using System.ComponentModel;
using Ixdalin.Foundation.Collections.Generic;
using Ixdalin.Foundation.Collections.ObjectModel;
using Ixdalin.Foundation.ComponentModel;
using Ixdalin.Foundation.Domain.Events;
using Ixdalin.Foundation.Traits;

namespace Ixdalin.Foundation.Domain.Model;

public class GenericCustomIdEntity<TStereoType, TObjectType, TId> :
    GenericCustomIdEntity<TStereoType, TObjectType, TId, ICustomIdEntityValueChangedEvent<TObjectType, TId>>
{
    public GenericCustomIdEntity(TStereoType stereoType, TObjectType objectType, KeyValue<string, TId> identifier,
        IEnumerable<Property> properties) : base(stereoType, objectType, identifier, properties)
    {
    }

    public override void HandleEvent(ICustomIdEntityValueChangedEvent<TObjectType, TId> @event)
    {
        AddEvent(@event);
    }

    protected override void OnPropertyChangedAction(KeyValue<string, object> pair, DomainEventAction action)
    {
        // Takes the entity's object type and identifier plus the property key and value; for a
        // removal the value is the one just removed.
        var @event = new CustomIdEntityValueChangedEvent<TObjectType, TId>(ObjectType, Identifier, action, pair.Key,
            pair.Value);
        AddEvent(@event);
    }
}

public abstract class
    GenericCustomIdEntity<TStereoType, TObjectType, TId, TEvent> : IGenericCustomIdEntity<TStereoType, TObjectType, TId
        , TEvent>
{
    private readonly Lazy<ICollection<TEvent>> _events = new(() => new List<TEvent>());
    private readonly IPropertyCollection _properties;

    protected GenericCustomIdEntity(TStereoType stereoType, TObjectType objectType, KeyValue<string, TId> identifier,
        IEnumerable<Property> properties)
    {
        StereoType = stereoType.ThrowIfNull(nameof(stereoType));
        ObjectType = objectType.ThrowIfNull(nameof(objectType));
        // A failed identifier check throws ArgumentNullException even when only the key is empty.
        if (!IsValid(identifier)) throw new ArgumentNullException(nameof(identifier));
        Identifier = identifier;
        _properties = properties.ToPropertyCollection();
        // The subscription comes after the collection is built, so the initial properties raise no
        // events, and the handler can rely on ObjectType and Identifier being set.
        _properties.CollectionChanged += OnCollectionChanged;
    }

    #region IIndexedIdentifiable<string, TId> Members

    public KeyValue<string, TId> Identifier { get; }

    #endregion

    #region IDomainObject<TStereoType, TObjectType> Members

    public TStereoType StereoType { get; }

    #endregion

    #region ITypedObject<TObjectType> Members

    public TObjectType ObjectType { get; }

    #endregion

    #region IReadOnlyPropertyContainer<object, IReadOnlyPropertyCollection, Property> Members

    public IReadOnlyPropertyCollection Properties => _properties;

    #endregion

    public event PropertyChangedEventHandler? PropertyChanged;

    #region IEventHandler<TEvent> Members

    public abstract void HandleEvent(TEvent @event);

    #endregion

    #region IEventProvider<TEvent> Members

    public void ClearEvents()
    {
        _events.Value.Clear();
    }

    /// <summary>
    /// Returns the underlying list itself, so adding events while a caller enumerates it makes that
    /// enumeration throw InvalidOperationException.
    /// </summary>
    public IEnumerable<TEvent> Events => _events.Value;

    public bool HasEvents => 0 < _events.Value.Count;

    #endregion

    protected void AddEvent(TEvent @event)
    {
        _events.Value.Add(@event);
    }

    protected static bool IsValid(KeyValue<string, TId> identifier)
    {
        return !string.IsNullOrEmpty(identifier.Key) && identifier.Value != null;
    }

    protected void OnCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        // Move and Reset match no case, so they raise neither PropertyChanged nor a domain event.
        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:
            {
                // Only the first item is read, so an add carrying several items reports just the
                // first; an item that is not KeyValue<string, object> fails the cast.
                var pair = (KeyValue<string, object>)e.NewItems![0]!;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(pair.Key));
                OnPropertyChangedAction(pair, DomainEventAction.Added);
                break;
            }
            case NotifyCollectionChangedAction.Remove:
            {
                var pair = (KeyValue<string, object>)e.OldItems![0]!;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(pair.Key));
                OnPropertyChangedAction(pair, DomainEventAction.Removed);
                break;
            }
            case NotifyCollectionChangedAction.Replace:
            {
                // For a replace the new pair is used, so the event holds the value after the
                // change.
                var pair = (KeyValue<string, object>)e.NewItems![0]!;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(pair.Key));
                OnPropertyChangedAction(pair, DomainEventAction.Changed);
                break;
            }
        }
    }

    protected virtual void OnPropertyChangedAction(KeyValue<string, object> pair, DomainEventAction action)
    {
    }
}
