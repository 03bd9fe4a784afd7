/*
 * Base for messages that carry a correlation id with either a success value or an error, built
 * from a ready result or from one of the two values.
 */
namespace SelreDor.UI.Akka.Messages.Event.Contract;

public abstract record MappedEventResult<T, TOk, TError>
    : SelreDor.UI.CrossCutting.Messages.Contract.MessageIdentifiable<T>
{
    private readonly Ixdalin.Foundation.Result<TOk, TError> _outcome;

    public MappedEventResult(T correlationId, Ixdalin.Foundation.Result<TOk, TError> outcome) : base(correlationId)
    {
        // Rejecting null here means Outcome is never null for any instance.
        System.ArgumentNullException.ThrowIfNull(outcome);

        this._outcome = outcome;
    }

    /// <summary>
    /// Wraps the value in an Ok result and delegates to the main constructor.
    /// </summary>
    public MappedEventResult(T correlationId, TOk result) : this(
        correlationId,
        Ixdalin.Foundation.Result.Ok<TOk, TError>(result))
    {
    }

    public MappedEventResult(T correlationId, TError error) : this(
        correlationId,
        Ixdalin.Foundation.Result.Error<TOk, TError>(error))
    {
    }

    public Ixdalin.Foundation.Result<TOk, TError> Outcome
    {
        get
        {
            return this._outcome;
        }
    }
}
