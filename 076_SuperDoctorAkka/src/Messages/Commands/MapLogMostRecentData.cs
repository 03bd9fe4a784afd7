/*
 * Command requesting the newest log readings; its requestor ID defaults to a new Guid.
 */
using Ixdalin.Foundation;
using System;

namespace SuperDoctor.Akka.Messages.Commands;

public record MapLogMostRecentData
{
    public Guid RequestorId { get; }
    
    public MapLogMostRecentData(Guid requestorId) => RequestorId = requestorId;
    public MapLogMostRecentData() : this(Guid.NewGuid()) { }
}
