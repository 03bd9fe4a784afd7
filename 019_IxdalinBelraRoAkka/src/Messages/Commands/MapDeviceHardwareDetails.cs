using System;

namespace Ixdalin.BelraRo.Akka.Messages.Commands
{
    /// <summary>
    /// Command <br/>
    /// Maps device hardware details` specific context
    /// </summary>
    /// <seealso cref="System.IEquatable{T}" />
    public record MapDeviceHardwareDetails(Guid RequesterId);
}
