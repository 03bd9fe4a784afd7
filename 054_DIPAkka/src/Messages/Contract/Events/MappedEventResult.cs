/*
 * Base for reply events pairing a correlation id with a Result holding a success value or an
 * error. The two convenience constructors wrap a plain value or error into that Result before the
 * null check.
 */
using Ixdalin.Foundation;
using System;

namespace DIP.Akka.Messages.Contract.Events {
    public abstract record MappedEventResult<T, TOk, TError> : MessageIdentifiable<T> {
        public MappedEventResult(T correlationId, Result<TOk, TError> outcome) : base(correlationId) {
            ArgumentNullException.ThrowIfNull(outcome, nameof(outcome));
            Outcome = outcome;
        }

        public MappedEventResult(T correlationId, TOk result) : this(correlationId, Result.Ok<TOk, TError>(result)) { }

        public MappedEventResult(T correlationId, TError error) : this(correlationId, Result.Error<TOk, TError>(error)) { }

        public Result<TOk, TError> Outcome { get; }
    }
}
