/*
 * The mapping outcome for one requester. The list constructor wraps the things as Ok and the
 * exception constructor wraps the error as Error, and DMSActor chooses its handler from Info's
 * IsOk or IsError.
 */
using System;
using System.Collections.Generic;

using Ixdalin.Foundation;

namespace DMS.Akka.Messages.Events;

public sealed record MappedDMSInfo
{
    public MappedDMSInfo(Guid requesterId, IEnumerable<Thing> result) => (RequesterId, Info) = (requesterId, Result.Ok<IEnumerable<Thing>, Exception>(result));

    public MappedDMSInfo(Guid requesterId, Exception error) => (RequesterId, Info) = (requesterId, Result.Error<IEnumerable<Thing>, Exception>(error));

    public Guid RequesterId { get; }

    public Result<IEnumerable<Thing>, Exception> Info { get; }
}
