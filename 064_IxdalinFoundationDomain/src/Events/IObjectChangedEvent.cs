/*
 * Base change event: a typed object with a domain action and a property name, comparable for
 * equality; the non-generic form uses string.
 */
using Ixdalin.Foundation.Traits;

namespace Ixdalin.Foundation.Domain.Events;

public interface IObjectChangedEvent<TObjectType> : ITypedObject<TObjectType>, IDomainActionEvent, IPropertyNameEvent,
    IEquatable<IObjectChangedEvent<TObjectType>>
{
}

public interface IObjectChangedEvent : IObjectChangedEvent<string>
{
}
