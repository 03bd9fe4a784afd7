/*
 * Event reporting one provider's heartbeat outcome for a given requestor: either a state element
 * or the exception that occurred, held as a single Result.
 */
using Ixdalin.Foundation;
using HealthMonitor.Akka.DTO.Interface;
using System;

namespace HealthMonitor.Akka.Messages.Events
{
    public record HeartbeatReceived
    {
        /// <summary>
        /// The two convenience constructors below chain here, so the null checks on provider and
        /// response apply to every instance.
        /// </summary>
        public HeartbeatReceived(Guid requestorId, string provider, Result<IStateElement, Exception> response)
        {
            RequestorId = requestorId.ThrowIfNull(nameof(requestorId));
            Provider = provider.ThrowIfNull(nameof(provider));
            Response = response.ThrowIfNull(nameof(response));
        }

        public HeartbeatReceived(Guid requestorId, string provider, IStateElement status)
            : this(requestorId, provider, Result.Ok<IStateElement, Exception>(status))
        { }

        public HeartbeatReceived(Guid requestorId, string provider, Exception error)
            : this(requestorId, provider, Result.Error<IStateElement, Exception>(error))
        { }

        public Guid RequestorId { get; }

        public string Provider { get; }

        public Result<IStateElement, Exception> Response { get; }
    }
}
