/*
 * Contract for events that name the property they concern.
 */
namespace Ixdalin.Foundation.Domain.Events;

public interface IPropertyNameEvent
{
    string PropertyName { get; }
}
