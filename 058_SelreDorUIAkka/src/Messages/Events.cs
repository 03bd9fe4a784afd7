/*
 * Generic base for event records that pair a correlation id with a Result outcome, so a mapped
 * event only has to supply its type arguments.
 */
using System;
using Ixdalin.Foundation;

namespace SelreDor.UI.Akka.Messages
{
    public class Events
    {
        public sealed class Contracts
        {
            public abstract record MappedEventResult<T, TOk, TError> : SelreDor.UI.CrossCutting.Messages.Contract.MessageIdentifiable<T>
            {
                private readonly Result<TOk, TError> _outcome;

                public MappedEventResult(T correlationId, Result<TOk, TError> outcome) : base(correlationId)
                {
                    // Rejects a null Result up front; the convenience constructors below wrap a
                    // value or error and chain here.
                    ArgumentNullException.ThrowIfNull(outcome);
                    _outcome = outcome;
                }

                public MappedEventResult(T correlationId, TOk result) : this(correlationId, Result.Ok<TOk, TError>(result)){}

                public MappedEventResult(T correlationId, TError error) : this(correlationId, Result.Error<TOk, TError>(error)){}

                public Result<TOk, TError> Outcome => _outcome;
            }
        }
    }
}
