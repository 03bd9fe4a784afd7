/*
 * An abstract base for event messages that pair a correlation id with a Result<TOk, TError>
 * outcome. The main constructor rejects a null outcome.
 */
using Ixdalin.Foundation;
using Ixdalin.SelreDor.SDK.Messages.Contract;

namespace Ixdalin.SelreDor.SDK.Messages.Events.Contract;

public abstract record MappedEventResult<T, TOk, TError>
    : MessageIdentifiable<T> where T : notnull
{
    public Result<TOk, TError> Outcome { get; }

    public MappedEventResult(T correlationId, Result<TOk, TError> outcome)
        : base(correlationId)
    {
        ArgumentNullException.ThrowIfNull(outcome);
        Outcome = outcome;
    }

    /// <summary>
    /// Both convenience constructors wrap the value with Result.Ok or Result.Error and chain to the
    /// main constructor, so both checks still run.
    /// </summary>
    public MappedEventResult(T correlationId, TOk result)
        : this(correlationId, Result.Ok<TOk, TError>(result))
    {
    }

    public MappedEventResult(T correlationId, TError error)
        : this(correlationId, Result.Error<TOk, TError>(error))
    {
    }
}
