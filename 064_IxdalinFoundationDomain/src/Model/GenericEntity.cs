/*
 * Entity identified by a plain id that reports changes to its property collection. For an add,
 * remove or replace, the collection handler raises PropertyChanged with the property key before
 * calling OnPropertyChangedAction. The three-parameter class overrides that hook to queue an
 * EntityValueChangedEvent, and it also queues events handed to HandleEvent. Callers drain the
 * lazily created list through Events, HasEvents and ClearEvents.
 */
using System.Collections.Specialized;
using System.ComponentModel;
using Ixdalin.Foundation.Collections.Generic;
using Ixdalin.Foundation.Collections.ObjectModel;
using Ixdalin.Foundation.ComponentModel;
using Ixdalin.Foundation.Domain.Events;
using Ixdalin.Foundation.Traits;

namespace Ixdalin.Foundation.Domain.Model;

public class GenericEntity<TStereoType, TObjectType, TId> :
    GenericEntity<TStereoType, TObjectType, TId, IEntityValueChangedEvent<TObjectType, TId>>
{
    public GenericEntity(TStereoType stereoType, TObjectType objectType, TId id, IEnumerable<Property> properties) :
        base(stereoType, objectType, id, properties)
    {
    }

    public override void HandleEvent(IEntityValueChangedEvent<TObjectType, TId> @event)
    {
        AddEvent(@event);
    }

    protected override void OnPropertyChangedAction(KeyValue<string, object> pair, DomainEventAction action)
    {
        // Remove passes the removed pair and Replace passes the new one, so Value is the old value
        // for a removal and the new value otherwise.
        var @event = new EntityValueChangedEvent<TObjectType, TId>(ObjectType, Id, action, pair.Key, pair.Value);
        AddEvent(@event);
    }
}

public abstract class GenericEntity<TStereoType, TObjectType, TId, TEvent> : IGenericEntity<TStereoType, TObjectType,
    TId, TEvent>, INotifyPropertyChanged
{
    /// <summary>
    /// The list is created on first use; reading HasEvents also creates it.
    /// </summary>
    private readonly Lazy<ICollection<TEvent>> _events = new(() => new List<TEvent>());
    private readonly IPropertyCollection _properties;

    protected GenericEntity(TStereoType stereoType, TObjectType objectType, TId id, IEnumerable<Property> properties)
    {
        StereoType = stereoType.ThrowIfNull(nameof(stereoType));
        ObjectType = objectType.ThrowIfNull(nameof(objectType));
        // The id is stored without a guard, while the stereotype and object type are guarded.
        Id = id;
        _properties = properties.ToPropertyCollection();
        // The subscription follows construction of the collection, so its initial properties
        // produce no events.
        _properties.CollectionChanged += OnCollectionChanged;
    }

    #region IIdentifiable<TId> Members

    public TId Id { get; }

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

    #region INotifyPropertyChanged Members

    public event PropertyChangedEventHandler? PropertyChanged;

    #endregion

    #region IEventHandler<TEvent> Members

    public abstract void HandleEvent(TEvent @event);

    #endregion

    #region IEventProvider<TEvent> Members

    public void ClearEvents()
    {
        // Clearing after the queued events are handled lets the next batch start empty, and
        // HasEvents then reports false.
        _events.Value.Clear();
    }

    public IEnumerable<TEvent> Events => _events.Value;

    public bool HasEvents => 0 < _events.Value.Count;

    #endregion

    protected void AddEvent(TEvent @event)
    {
        _events.Value.Add(@event);
    }

    protected void OnCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        // Move and Reset match no case and are ignored.
        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:
            {
                // Only the first new item is read, and the cast fails for items that are not
                // KeyValue<string, object>.
                var pair = (KeyValue<string, object>)e.NewItems![0]!;
                // PropertyChanged fires before the domain event is queued, so its handlers cannot
                // yet see that event in Events.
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
