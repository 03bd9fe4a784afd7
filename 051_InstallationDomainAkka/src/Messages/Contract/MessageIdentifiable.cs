/*
 * Base record for messages carrying a correlation id of any type; a null id throws at
 * construction.
 */
using System;

namespace InstallationDomain.Akka.Messages.Contract;

public abstract record MessageIdentifiable<T>
{
    public MessageIdentifiable(T correlationId)
    {
        ArgumentNullException.ThrowIfNull(correlationId, nameof(correlationId));

        CorrelationId = correlationId;
    }

    public T CorrelationId { get; init; }
}
