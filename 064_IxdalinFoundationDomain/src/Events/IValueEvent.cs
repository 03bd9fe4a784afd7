/*
 * Contract for events that carry a value of type TValue.
 */
namespace Ixdalin.Foundation.Domain.Events;

public interface IValueEvent<TValue>
{
    TValue Value { get; }
}
