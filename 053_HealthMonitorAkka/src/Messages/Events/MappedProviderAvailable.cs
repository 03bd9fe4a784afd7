/*
 * Event giving one provider's mapped status details for a requestor, or the exception raised while
 * getting them, held in a single Result.
 */
using Ixdalin.Foundation;
using HealthMonitor.Akka.DTO.Interface;
using System;

namespace HealthMonitor.Akka.Messages.Events
{
    public record MappedProviderAvailable
    {
        public MappedProviderAvailable(Guid requestorId, string provider, Result<IStatusDetails, Exception> status)
        {
            RequestorId = requestorId.ThrowIfNull(nameof(requestorId));
            Provider = provider.ThrowIfNull(nameof(provider));
            Status = status.ThrowIfNull(nameof(status));
        }

        /// <summary>
        /// Wraps a successful state as the Ok case. The Exception overload below wraps the Error
        /// case, and both pass through the main constructor's null checks.
        /// </summary>
        public MappedProviderAvailable(Guid requestorId, string provider, IStatusDetails state)
            : this(requestorId, provider, Result.Ok<IStatusDetails, Exception>(state))
        { }

        public MappedProviderAvailable(Guid requestorId, string provider, Exception error)
            : this(requestorId, provider, Result.Error<IStatusDetails, Exception>(error))
        { }

        public Guid RequestorId { get; }

        public string Provider { get; }

        public Result<IStatusDetails, Exception> Status { get; }
    }
}
