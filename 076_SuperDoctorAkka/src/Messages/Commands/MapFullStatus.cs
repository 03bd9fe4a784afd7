/*
 * Full-status command tagged with a requestor ID, which defaults to a new Guid.
 */
using Ixdalin.Foundation;
using System;

namespace SuperDoctor.Akka.Messages.Commands;

public record MapFullStatus
{
    public Guid RequestorId { get; }
    
    public MapFullStatus(Guid requestorId) => RequestorId = requestorId;
    public MapFullStatus() : this(Guid.NewGuid()) { }
}
