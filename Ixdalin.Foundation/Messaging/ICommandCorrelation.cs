/*
 * Exposes a read-only command correlation id, covariant in its type.
 */
namespace Ixdalin.Foundation.Messaging;

public interface ICommandCorrelation<out TCommandId>
{
    TCommandId CommandCorrelationId { get; }
}
