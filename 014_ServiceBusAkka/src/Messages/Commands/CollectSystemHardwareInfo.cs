using System;

namespace ServiceBus.Akka.Messages.Commands
{
    /// <summary>
    /// Message sent for collecting system hardware info on the controller/client side
    /// </summary>
    public record CollectSystemHardwareInfo(Guid RequestorId) 
    {
        /// <summary>
        /// Without an id, a fresh random one is used, so each request differs.
        /// </summary>
        public CollectSystemHardwareInfo() : this(Guid.NewGuid()) { }
    }
}
