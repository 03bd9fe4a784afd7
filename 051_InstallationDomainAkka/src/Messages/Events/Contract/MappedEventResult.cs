/*
 * Same outcome-carrying shape as the component variant but without a component name: each event
 * holds only a correlation id and a Result of success or error.
 */
using System;
using Ixdalin.Foundation;
using Ixdalin.Foundation.Collections.Generic;
using InstallationDomain.Akka.Messages.Contract;

namespace InstallationDomain.Akka.Messages.Events.Contract;

public abstract record MappedEventResult<T, TOk, TError> : MessageIdentifiable<T>
{
    public MappedEventResult(T correlationId, Result<TOk, TError> outcome)
        : base(correlationId)
    {
        ArgumentNullException.ThrowIfNull(outcome, nameof(outcome));

        Outcome = outcome;
    }

    /// <summary>
    /// Each overload wraps a bare value with Result.Ok or Result.Error and chains to the main
    /// constructor.
    /// </summary>
    public MappedEventResult(T correlationId, TOk result)
        : this(correlationId, Result.Ok<TOk, TError>(result)) { }

    public MappedEventResult(T correlationId, TError error)
        : this(correlationId, Result.Error<TOk, TError>(error)) { }

    public Result<TOk, TError> Outcome { get; }
}
