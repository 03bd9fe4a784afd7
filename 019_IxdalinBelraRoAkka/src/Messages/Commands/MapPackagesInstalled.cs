using System;

namespace Ixdalin.BelraRo.Akka.Messages.Commands
{
    /// <summary>
    /// Command <br/>
    /// Maps packages installed` context
    /// </summary>
    /// <seealso cref="System.IEquatable{T}" />
    public record MapPackagesInstalled
    {
        /// <summary>
        /// Init 
        /// </summary>
        public MapPackagesInstalled(Guid requestorId)
        {
            // Unlike MapHealthProvidersAvailable, there is no parameterless constructor, so the
            // caller always supplies the id. It is stored without checks.
            RequestorId = requestorId;
        }

        /// <summary>
        /// Gets the requestor identifier.
        /// </summary>
        public Guid RequestorId { get; }
    }
}
