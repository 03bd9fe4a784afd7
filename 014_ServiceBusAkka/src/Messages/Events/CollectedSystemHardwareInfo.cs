/*
 * Carries either a hardware summary or the exception raised while collecting it, tagged with the
 * requester's id; the two convenience constructors wrap their argument in an Ok or Error result
 * and pass it to the main constructor.
 */
using Ixdalin.Foundation;
using ServiceBus.Akka.DTO;
using System;

namespace ServiceBus.Akka.Messages.Events
{
    /// <summary>
    /// Message carrying the collected system hardware info
    /// </summary>
    public record CollectedSystemHardwareInfo
    {
        public CollectedSystemHardwareInfo(Guid requestorId, Result<SystemHardwareSummary, Exception> info) 
        { 
            RequestorId = requestorId;
            Info = info;
        }

        public CollectedSystemHardwareInfo(Guid requestorId, SystemHardwareSummary details) : this(requestorId, Result.Ok(details))
        { }

        public CollectedSystemHardwareInfo(Guid requestorId, Exception ex) : this(requestorId, Result.Error<SystemHardwareSummary>(ex))
        { }

        public Guid RequestorId { get; }

        public Result<SystemHardwareSummary, Exception> Info { get; }
    }
}
