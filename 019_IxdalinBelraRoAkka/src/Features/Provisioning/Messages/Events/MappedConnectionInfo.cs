/*
 * Internal message that pairs a correlation Guid with the outcome of building an EdgeConnection:
 * either the value or the Exception raised.
 */
using Ixdalin.BelraRo.Akka.Features.Provisioning.ValueObject;
using Ixdalin.BelraRo.Akka.Messages.Contract;
using Ixdalin.Foundation;
using System;

namespace Ixdalin.BelraRo.Akka.Features.Provisioning.Messages.Events;

internal record MappedConnectionInfo : MessageIdentifiable<Guid>
{
    public MappedConnectionInfo(Guid correlationId, Result<EdgeConnection, Exception> outcome) : base(correlationId)
    {
        ArgumentNullException.ThrowIfNull(outcome);

        Outcome = outcome;
    }

    /// <summary>
    /// Both convenience overloads wrap their argument in a Result and pass through the first
    /// constructor, which rejects a null Result.
    /// </summary>
    public MappedConnectionInfo(Guid correlationId, EdgeConnection outcome) : this(correlationId, Result.Ok(outcome)) { }

    public MappedConnectionInfo(Guid correlationId, Exception error) : this(correlationId, Result.Error<EdgeConnection, Exception>(error)) { }

    public Result<EdgeConnection, Exception> Outcome { get; }
}
