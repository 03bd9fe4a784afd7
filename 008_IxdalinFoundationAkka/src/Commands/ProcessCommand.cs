/*
 * Abstract base for process commands, holding a Guid Id and a Timeout.
 */
using System;
using System.Text.Json.Serialization;

namespace Ixdalin.Foundation.Akka.Commands
{
    [Serializable]
    public abstract class ProcessCommand
    {
        /// <summary>
        /// JSON deserialization uses this constructor to restore the sent Id rather than mint a new
        /// one.
        /// </summary>
        [JsonConstructor]
        public ProcessCommand(Guid id, TimeSpan timeout)
        {
            this.Id = id;
            this.Timeout = timeout;
        }
        
        public ProcessCommand(TimeSpan timeout)
        {
            // Each command built in code gets a fresh random Id.
            this.Id = Guid.NewGuid();
            this.Timeout = timeout;
        }

        public TimeSpan Timeout { get; }

        public Guid Id { get; }
    }
}
