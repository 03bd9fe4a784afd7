/*
 * Base event that pairs a Guid correlation id with a Result holding either a success value or an
 * error; the two shorter constructors build that Result for the caller.
 */
namespace Ixdalin.WindowsPlatform.Akka.Messages.Events.Contract;

using System;

using Ixdalin.Foundation;
using Ixdalin.WindowsPlatform.Akka.Messages.Contract;

public abstract record MappedEvent<TOk, TError> : MessageIdentifiable<Guid>
{
    private readonly Result<TOk, TError> _Outcome;

    public MappedEvent(Guid correlationId, Result<TOk, TError> outcome) : base(correlationId)
    {
        // A null outcome throws ArgumentNullException, so Outcome is never null after
        // construction.
        ArgumentNullException.ThrowIfNull(outcome, nameof(outcome));
        _Outcome = outcome;
    }

    /// <summary>
    /// If TOk and TError are the same type, this overload and the error one have the same signature
    /// and cannot be told apart.
    /// </summary>
    public MappedEvent(Guid correlationId, TOk result) : this(correlationId, Result.Ok<TOk, TError>(result))
    {
    }

    public MappedEvent(Guid correlationId, TError error) : this(correlationId, Result.Error<TOk, TError>(error))
    {
    }

    /// <summary>
    /// Get the outcome of the background processing
    /// </summary>
    public Result<TOk, TError> Outcome => _Outcome;
}
