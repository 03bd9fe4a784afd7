/*
 * Query for the current state, tagged by a requestor ID that defaults to a new Guid.
 */
using System;

namespace SuperDoctor.Akka.Messages.Queries;

public record StateRequest
{
    public Guid RequestorId { get; }
    
    public StateRequest(Guid requestorId) => RequestorId = requestorId;
    public StateRequest() : this(Guid.NewGuid()) { }
}
