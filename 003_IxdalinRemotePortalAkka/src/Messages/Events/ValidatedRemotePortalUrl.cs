/*
 * Sealed event reporting the outcome of validating a remote portal URL, holding either a string
 * result or the Exception that was raised.
 */
using System;
using Ixdalin.Foundation;
using Ixdalin.RemotePortal.Akka.DTO;
using Ixdalin.RemotePortal.Akka.Messages.Contract.Events;

namespace Ixdalin.RemotePortal.Akka.Messages.Events;

public sealed record ValidatedRemotePortalUrl : MappedEventResult<Guid, string, Exception>
{
    /// <summary>
    /// Uses the base record's copy constructor, so the correlation id and Outcome are taken from
    /// any MappedEventResult with the same type arguments.
    /// </summary>
    public ValidatedRemotePortalUrl(MappedEventResult<Guid, string, Exception> original) : base(original)
    {
    }
    
    public ValidatedRemotePortalUrl(Guid correlationId, Result<string, Exception> outcome) : base(correlationId,
        outcome)
    {
    }

    public ValidatedRemotePortalUrl(Guid correlationId, string result) : base(correlationId, result)
    {
    }

    public ValidatedRemotePortalUrl(Guid correlationId, Exception error) : base(correlationId, error)
    {
    }
}
