/*
 * Base record for component-scoped events whose outcome is either a success value or an error,
 * held as a Result alongside the correlation id and component name.
 */
using System;
using Ixdalin.Foundation;
using Ixdalin.Foundation.Collections.Generic;
using InstallationDomain.Akka.Messages.Contract;

namespace InstallationDomain.Akka.Messages.Events.Contract;

public abstract record MappedComponentEventResult<T, TOk, TError> : MessageComponentIdentifiable<T>
{
    public MappedComponentEventResult(T correlationId, string componentName, Result<TOk, TError> outcome)
        : base(correlationId, componentName)
    {
        ArgumentNullException.ThrowIfNull(outcome, nameof(outcome));

        Outcome = outcome;
    }

    /// <summary>
    /// Each overload wraps a single value with Result.Ok or Result.Error and chains to the main
    /// constructor, so the id, name and outcome checks run on every path.
    /// </summary>
    public MappedComponentEventResult(T correlationId, string componentName, TOk result)
        : this(correlationId, componentName, Result.Ok<TOk, TError>(result)) { }

    public MappedComponentEventResult(T correlationId, string componentName, TError error)
        : this(correlationId, componentName, Result.Error<TOk, TError>(error)) { }

    public Result<TOk, TError> Outcome { get; }
}
