/*
 * Command carrying a RequestorId; the parameterless constructor gives each instance a fresh random
 * Guid.
 */
using System;

namespace HealthMonitor.Akka.Messages.Commands
{
    public record FetchHeartbeats
    {
        public FetchHeartbeats(Guid requestorId)
        {
            RequestorId = requestorId;
        }

        public FetchHeartbeats() : this(Guid.NewGuid()) { }

        public Guid RequestorId { get; }
    }
}
