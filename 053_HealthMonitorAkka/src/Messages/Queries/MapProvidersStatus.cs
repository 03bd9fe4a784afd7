/*
 * Query carrying a RequestorId; omitting it makes the parameterless constructor draw a new random
 * Guid.
 */
using System;

namespace HealthMonitor.Akka.Messages.Queries
{
    public record MapProvidersStatus
    {
        public MapProvidersStatus(Guid requestorId)
        {
            RequestorId = requestorId;
        }

        public MapProvidersStatus() : this(Guid.NewGuid()) { }

        public Guid RequestorId { get; }
    }
}
