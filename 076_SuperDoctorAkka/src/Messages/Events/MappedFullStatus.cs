/*
 * Event answering a full-status request: it pairs the requestor ID with a Result holding either
 * the status details or an exception.
 */
using Ixdalin.Foundation;
using SuperDoctor.Akka.DTO.Interface;
using System;

namespace SuperDoctor.Akka.Messages.Events;

public record MappedFullStatus
{
    public Guid RequestorId { get; }
    public Result<IStatusDetails, Exception> Status { get; }

    public MappedFullStatus(Guid requestorId, Result<IStatusDetails, Exception> status)
    {
        RequestorId = requestorId.ThrowIfNull(nameof(requestorId));
        Status = status.ThrowIfNull(nameof(status));
    }
    /// <summary>
    /// These convenience constructors wrap a bare status in Result.Ok and an exception in
    /// Result.Error, so callers need not build the Result themselves.
    /// </summary>
    public MappedFullStatus(Guid requestorId, IStatusDetails state) : this(requestorId, Result.Ok<IStatusDetails, Exception>(state)) { }
    public MappedFullStatus(Guid requestorId, Exception error) : this(requestorId, Result.Error<IStatusDetails, Exception>(error)) { }
}
