/*
 * Base record holding a correlation id. For a value type such as Guid the null check never fires.
 */
using System;

namespace DIP.Akka.Messages.Contract {
    public abstract record MessageIdentifiable<T> {
        public MessageIdentifiable(T correlationId) {
            ArgumentNullException.ThrowIfNull(correlationId, nameof(correlationId));
            CorrelationId = correlationId;
        }

        public T CorrelationId { get; }
    }
}
