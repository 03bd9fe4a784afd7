/*
 * Immutable event carrying one provider's health snapshot: update interval, state, last ping, and
 * maps of active and available sensors keyed by string. The constructor checks its arguments, then
 * copies each sensor sequence into a fresh dictionary wrapped read-only, so the event keeps its
 * own key set whatever later happens to the caller's collection. The correlation id and provider
 * pass to the base event, and subscribers find the event through its TOPIC string.
 */
using Ixdalin.BelraRo.Akka.Features.Health.DTOs;
using Ixdalin.BelraRo.Akka.Features.Health.Messages.Events.Contract;

namespace Ixdalin.BelraRo.Akka.Features.Health.Messages.Events
{
    public record MappedHealthProviderAvailable : MappedHealthEvent<Guid>
    {
        private readonly int _updateInterval;
        private readonly HealthProviderState _state;
        private readonly DateTimeOffset _lastPing;
        
        private readonly IReadOnlyDictionary<string, HealthProviderActiveSensor> _activeSensors;
        private readonly IReadOnlyDictionary<string, HealthProviderAvailableSensor> _availableSensors;
        
        public MappedHealthProviderAvailable(Guid correlationId, string provider, int updateInterval, HealthProviderState state, DateTimeOffset lastPing, 
            IEnumerable<KeyValuePair<string, HealthProviderActiveSensor>> activeSensors,
            IEnumerable<KeyValuePair<string, HealthProviderAvailableSensor>> availableSensors) 
            : base(correlationId, provider)
        {
            ArgumentNullException.ThrowIfNull(updateInterval, nameof(updateInterval));
            ArgumentNullException.ThrowIfNull(state, nameof(state));
            ArgumentNullException.ThrowIfNull(lastPing, nameof(lastPing));
            // The sensor sequences must not be null, but an empty sequence is accepted and yields
            // an empty map.
            ArgumentNullException.ThrowIfNull(activeSensors, nameof(activeSensors));            
            ArgumentNullException.ThrowIfNull(availableSensors, nameof(availableSensors));
            
            _updateInterval = updateInterval;
            _state = state;
            _lastPing = lastPing;

            // ToDictionary throws on a repeated key, so two pairs with the same key, such as "cpu"
            // twice, fail construction instead of one overwriting the other; a null key throws as
            // well.
            _activeSensors = activeSensors.ToDictionary(kvp => kvp.Key, kvp => kvp.Value).AsReadOnly();
            _availableSensors = availableSensors.ToDictionary(kvp => kvp.Key, kvp => kvp.Value).AsReadOnly();
        }

        // Properties -------------------------------------------
        public int UpdateInterval => _updateInterval;
        public HealthProviderState State => _state;
        public DateTimeOffset LastPing => _lastPing;
        public IReadOnlyDictionary<string, HealthProviderActiveSensor> ActiveSensors => _activeSensors;
        public IReadOnlyDictionary<string, HealthProviderAvailableSensor> AvailableSensors => _availableSensors;

        /// <summary>
        /// topic for mediator subscribe
        /// </summary>
        public static readonly string TOPIC = "MappedHealthProviderAvailable";        
    }
}
