/*
 * Contract for events that expose the id of the affected entity.
 */
namespace Ixdalin.Foundation.Domain.Events;

public interface IEntityIdEvent<TEntityId>
{
    TEntityId EntityId { get; }
}
