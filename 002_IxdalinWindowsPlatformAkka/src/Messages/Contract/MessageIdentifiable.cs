/*
 * Base record that stores a correlation id, rejects null at construction and exposes it read-only.
 */
namespace Ixdalin.WindowsPlatform.Akka.Messages.Contract;

using System;

public abstract record MessageIdentifiable<T>
{
    private readonly T _CorrelationId;

    public MessageIdentifiable(T correlationId)
    {
        // For non-nullable value types such as Guid this check can never throw.
        ArgumentNullException.ThrowIfNull(correlationId, nameof(correlationId));
        _CorrelationId = correlationId;
    }

    public T CorrelationId => _CorrelationId;
}
