using System;
using Ixdalin.Foundation;

namespace ServiceBus.Akka.Messages.Events
{
    /// <summary>
    /// Message carrying the SelreDor api information named Operation Mode
    /// </summary>
    /// <param name="RequesterId"></param>
    /// <param name="Info"></param>
    public record SystemOperationModeCollected(Guid RequesterId, Result<string, Exception> Info)
    {
        /// <summary>
        /// Shortcuts that wrap a collected mode as success, or a failure as error, in Info.
        /// </summary>
        public SystemOperationModeCollected(Guid RequesterId, string OperationMode) : this(RequesterId, Ixdalin.Foundation.Result.Ok(OperationMode)) {  }

        public SystemOperationModeCollected(Guid RequesterId, Exception exception) : this(RequesterId, Ixdalin.Foundation.Result.Error<string>(exception)) { }
    }
}
