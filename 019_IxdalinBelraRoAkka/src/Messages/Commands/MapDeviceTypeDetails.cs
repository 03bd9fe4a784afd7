using System;

namespace Ixdalin.BelraRo.Akka.Messages.Commands
{
    /// <summary>
    /// Command <br/>
    /// Maps device type details
    /// </summary>
    /// <seealso cref="System.IEquatable{T}" />
    public record MapDeviceTypeDetails(Guid RequesterId)
    {
        /// <summary>
        /// Init 
        /// </summary>
        public MapDeviceTypeDetails() : this(Guid.NewGuid())
        {
        }
    }
}
