/*
 * Internal message that pairs a correlation Guid with the outcome of building an EdgeProvision:
 * either the value or the Exception raised.
 */
using Ixdalin.BelraRo.Akka.Features.Provisioning.ValueObject;
using Ixdalin.BelraRo.Akka.Messages.Contract;
using Ixdalin.Foundation;
using System;

namespace Ixdalin.BelraRo.Akka.Features.Provisioning.Messages.Events;

internal record MappedProvisionInfo : MessageIdentifiable<Guid>
{
    public MappedProvisionInfo(Guid correlationId, Result<EdgeProvision, Exception> outcome) : base(correlationId)
    {
        ArgumentNullException.ThrowIfNull(outcome);

        Outcome = outcome;
    }

    /// <summary>
    /// Both convenience overloads wrap their argument in a Result and pass through the first
    /// constructor, which rejects a null Result.
    /// </summary>
    public MappedProvisionInfo(Guid correlationId, EdgeProvision outcome) : this(correlationId, Result.Ok(outcome)) { }

    public MappedProvisionInfo(Guid correlationId, Exception error) : this(correlationId, Result.Error<EdgeProvision, Exception>(error)) { }

    public Result<EdgeProvision, Exception> Outcome { get; }
}
