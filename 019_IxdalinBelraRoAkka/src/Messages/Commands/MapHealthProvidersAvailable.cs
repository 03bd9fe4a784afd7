using System;

namespace Ixdalin.BelraRo.Akka.Messages.Commands
{
    /// <summary>
    /// Command <br/>
    /// Maps health providers available
    /// </summary>
    /// <seealso cref="System.IEquatable{T}" />
    public record MapHealthProvidersAvailable
    {
        /// <summary>
        /// Init 
        /// </summary>
        public MapHealthProvidersAvailable(Guid requestorId)
        {
            // The parameterless constructor passes a fresh Guid here, so two default-built
            // requests never compare equal as records.
            RequestorId = requestorId;
        }

        /// <summary>
        /// Init 
        /// </summary>
        public MapHealthProvidersAvailable() : this(Guid.NewGuid())
        {
        }

        /// <summary>
        /// Gets the requestor identifier.
        /// </summary>
        public Guid RequestorId { get; }
    }
}
