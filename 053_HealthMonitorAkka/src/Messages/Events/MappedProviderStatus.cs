/*
 * Event with the same shape as MappedProviderAvailable: a requestor id, a provider name and a
 * Result holding either status details or an exception.
 */
using Ixdalin.Foundation;
using HealthMonitor.Akka.DTO.Interface;
using System;

namespace HealthMonitor.Akka.Messages.Events
{
    public record MappedProviderStatus
    {
        /// <summary>
        /// Every instance passes through this constructor, because both overloads below chain to
        /// it, so provider and status are checked for null here.
        /// </summary>
        public MappedProviderStatus(Guid requestorId, string provider, Result<IStatusDetails, Exception> status)
        {
            RequestorId = requestorId.ThrowIfNull(nameof(requestorId));
            Provider = provider.ThrowIfNull(nameof(provider));
            Status = status.ThrowIfNull(nameof(status));
        }

        public MappedProviderStatus(Guid requestorId, string provider, IStatusDetails state)
            : this(requestorId, provider, Result.Ok<IStatusDetails, Exception>(state))
        { }

        public MappedProviderStatus(Guid requestorId, string provider, Exception error)
            : this(requestorId, provider, Result.Error<IStatusDetails, Exception>(error))
        { }

        public Guid RequestorId { get; }

        public string Provider { get; }

        public Result<IStatusDetails, Exception> Status { get; }
    }
}
