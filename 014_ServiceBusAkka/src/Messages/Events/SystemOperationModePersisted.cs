using System;
using Ixdalin.Foundation;

namespace ServiceBus.Akka.Messages.Events
{
    /// <summary>
    /// Message carrying the result of persisting the SelreDor api information named Operation Mode
    /// </summary>
    /// <param name="RequesterId"></param>
    /// <param name="Info"></param>
    public record SystemOperationModePersisted(Guid RequesterId, Result<string, Exception> Info)
    {
        /// <summary>
        /// Success carries the operation mode string that was persisted; the other constructor
        /// wraps the exception from a failed attempt.
        /// </summary>
        public SystemOperationModePersisted(Guid RequesterId, string OperationMode) : this(RequesterId, Ixdalin.Foundation.Result.Ok(OperationMode)) { }

        public SystemOperationModePersisted(Guid RequesterId, Exception exception) : this(RequesterId, Ixdalin.Foundation.Result.Error<string>(exception)) { }
    }
}
