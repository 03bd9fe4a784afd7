/*
 * Mutable record of one provider's last known state, last ping and a hash of its active sensors.
 * The state and hash setters return true only when the stored value changes, so callers can act on
 * transitions and ignore repeats; the ping is always overwritten.
 */
using System.Collections.Generic;
using Ixdalin.BelraRo.Akka.Features.Health.DTOs;
using Ixdalin.BelraRo.Akka.Utils;

namespace Ixdalin.BelraRo.Akka.Features.Health.ValueObject
{
    internal sealed record HealthProvider
    {
        private readonly string _provider;
        public string Provider => _provider;
        
        public DateTimeOffset Ping { get; internal set; } = DateTimeOffset.MinValue;
        public HealthProviderState State { get; internal set; } = HealthProviderState.UNKNOWN;
        public int ActiveSensorsHash { get; internal set; } = 0;

        public HealthProvider(string provider, HealthProviderState state)
        {
            ArgumentNullException.ThrowIfNull(provider, nameof(provider));
            ArgumentNullException.ThrowIfNull(state, nameof(state));

            _provider = provider;
            State = state;
        }

        public Boolean SetProviderState(HealthProviderState state)
        {
            if (State.Equals(state))
                return false;
            
            State = state;
            return true;
        }
        
        public void SetProviderPing(DateTimeOffset ping)
        {
            Ping = ping;
        }
        
        public Boolean SetProviderActiveSensorsHash(IEnumerable<KeyValuePair<string, HealthProviderActiveSensor>> activeSensors)
        {
            // Each pair prints as "[key, value]", so the value's ToString decides what counts as a
            // change; the joined text, e.g. "[cpu, x]" plus newline plus "[ram, y]", is hashed.
            // string.GetHashCode is randomized per process in .NET Core, so stored hashes only
            // compare within one run.
            var hash = string.Join(Environment.NewLine, activeSensors).GetHashCode();
            if (ActiveSensorsHash.Equals(hash))
                return false;
            
            ActiveSensorsHash = hash;
            return true;
        }
        
        public string ProviderIdToString()
        {
            return Provider.Replace(" ", "");
        }

        public string PingToString()
        {
            return DateTimeUtils.DateTimeToUTCString(Ping);
        }
    }
}
