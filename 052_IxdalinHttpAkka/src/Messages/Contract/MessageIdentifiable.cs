/*
 * Base record that gives each message a non-null correlation id; when T is Guid, the null check
 * cannot fail.
 */
using System;

namespace Ixdalin.Http.Akka.Messages.Contract;

public abstract record MessageIdentifiable<T>
{
    public MessageIdentifiable(T correlationId)
    {
        ArgumentNullException.ThrowIfNull(correlationId, nameof(correlationId));
        CorrelationId = correlationId;
    }

    public T CorrelationId { get; }
}
