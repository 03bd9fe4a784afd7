/*
 * Two entity contracts that differ only in identity: one exposes a plain id, the other an indexed
 * identifier keyed by string. Both are domain objects with a read-only property container, both
 * handle and provide events of TEvent, and both raise PropertyChanged.
 */
using System.ComponentModel;
using Ixdalin.Foundation.ComponentModel;
using Ixdalin.Foundation.Traits;

namespace Ixdalin.Foundation.Domain.Model;

public interface IGenericEntity<out TStereoType, out TObjectType, out TId, TEvent> : IIdentifiable<TId>,
    IDomainObject<TStereoType, TObjectType>, IReadOnlyPropertyContainer<object, IReadOnlyPropertyCollection, Property>,
    IEventHandler<TEvent>, IEventProvider<TEvent>, INotifyPropertyChanged
{
}

public interface IGenericCustomIdEntity<out TStereoType, out TObjectType, TId, TEvent> :
    IIndexedIdentifiable<string, TId>, IDomainObject<TStereoType, TObjectType>,
    IReadOnlyPropertyContainer<object, IReadOnlyPropertyCollection, Property>, IEventHandler<TEvent>,
    IEventProvider<TEvent>, INotifyPropertyChanged
{
}
