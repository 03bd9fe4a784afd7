/*
 * Base record giving each message a non-null correlation id fixed at construction.
 */
using System;

namespace SelreDor.UI.CrossCutting.Messages.Contract;

public abstract record MessageIdentifiable<T>
{
    public MessageIdentifiable(T correlationId)
    {
        // Value-type ids such as Guid never fail this check; only null references do.
        ArgumentNullException.ThrowIfNull(correlationId);
        CorrelationId = correlationId;
    }

    public T CorrelationId { get; }
}
