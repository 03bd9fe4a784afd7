using System;

namespace ServiceBus.Akka.Messages.Commands
{
    /// <summary>
    /// Message sent for collecting installed packages info to the CommitActor, Result will be send back to the actor identified by RequestorId
    /// </summary>
    public record CollectPackagesInstalled
    {
        /// <summary>
        /// No check is made, so any Guid, Guid.Empty included, becomes the requester id.
        /// </summary>
        public CollectPackagesInstalled(Guid requestorId)
        {
            RequestorId = requestorId;
        }

        public Guid RequestorId { get; }
    }
}
