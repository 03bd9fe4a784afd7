/*
 * Internal message that pairs a correlation Guid with the outcome of producing request bytes:
 * either the byte array or the Exception raised.
 */
using Ixdalin.BelraRo.Akka.Messages.Contract;
using Ixdalin.Foundation;
using System;

namespace Ixdalin.BelraRo.Akka.Features.Provisioning.Messages.Events;

internal record MappedRequestPayload : MessageIdentifiable<Guid>
{
    public MappedRequestPayload(Guid correlationId, Result<byte[], Exception> outcome) : base(correlationId)
    {
        ArgumentNullException.ThrowIfNull(outcome);

        Outcome = outcome;
    }

    /// <summary>
    /// Both overloads wrap their argument in a Result and pass into the constructor above, which
    /// rejects a null Result.
    /// </summary>
    public MappedRequestPayload(Guid correlationId, byte[] outcome) : this(correlationId, Result.Ok(outcome)) { }

    public MappedRequestPayload(Guid correlationId, Exception error) : this(correlationId, Result.Error<byte[], Exception>(error)) { }

    public Result<byte[], Exception> Outcome { get; }
}
