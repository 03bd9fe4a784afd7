/*
 * Event recording a provider's new ProviderState together with the DateTimeOffset of its ping.
 */
using Ixdalin.Foundation;
using System;

namespace HealthMonitor.Akka.Messages.Events
{
    public record ProviderStateUpdated
    {
        public ProviderStateUpdated(string provider, DateTimeOffset ping, ProviderState state)
        {
            Provider = provider.ThrowIfNull(nameof(provider));
            Ping = ping.ThrowIfNull(nameof(ping));
            State = state.ThrowIfNull(nameof(state));
        }

        public string Provider { get; }

        /// <summary>
        /// One of DOWN, RUNNING or UNKNOWN, the only instances ProviderState can have.
        /// </summary>
        public ProviderState State { get; }

        public DateTimeOffset Ping { get; }
    }
}
