/*
 * Base for event messages that carry a correlation id plus a Result holding either a success value
 * or an error. The value-taking and error-taking constructors wrap their argument and delegate to
 * the Result constructor, which rejects null.
 */
using System;
using Ixdalin.Foundation;

namespace Ixdalin.RemotePortal.Akka.Messages.Contract.Events;

public abstract record MappedEventResult<T, TOk, TError> : MessageIdentifiable<T>
{
    public MappedEventResult(T correlationId, Result<TOk, TError> outcome): base(correlationId)
    {
        ArgumentNullException.ThrowIfNull(outcome);

        Outcome = outcome;
    }
    
    public MappedEventResult(T correlationId, TOk result) : this(correlationId, Result.Ok<TOk, TError>(result))
    {
    }

    public MappedEventResult(T correlationId, TError error) : this(correlationId, Result.Error<TOk, TError>(error))
    {
    }
    public Result<TOk, TError> Outcome { get; }
}
