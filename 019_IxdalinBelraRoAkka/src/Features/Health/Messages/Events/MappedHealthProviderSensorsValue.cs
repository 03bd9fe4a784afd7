/*
 * Event carrying the current readings of a provider's active sensors, keyed by string. The
 * constructor rejects a null sequence and copies the pairs into a new dictionary wrapped
 * read-only, which Sensors exposes; subscribers find the event by its TOPIC string.
 */
using System.Collections.Generic;
using Ixdalin.BelraRo.Akka.Features.Health.DTOs;

namespace Ixdalin.BelraRo.Akka.Features.Health.Messages.Events
{
    public record MappedHealthProviderSensorsValue : Contract.MappedHealthEvent<Guid>
    {
        private readonly IReadOnlyDictionary<string, HealthProviderActiveSensor> _sensors;

        public MappedHealthProviderSensorsValue(Guid correlationId, string provider, IEnumerable<KeyValuePair<string, HealthProviderActiveSensor>> sensors) 
            : base(correlationId, provider)
        {
            ArgumentNullException.ThrowIfNull(sensors, nameof(sensors));
            
            // A repeated key makes ToDictionary throw, so construction fails.
            _sensors = sensors.ToDictionary(kvp => kvp.Key, kvp => kvp.Value).AsReadOnly();
        }
        
        /// <summary>
        /// Property
        /// </summary>
        public IReadOnlyDictionary<string, HealthProviderActiveSensor> Sensors          => _sensors;

        /// <summary>
        /// topic for mediator subscribe
        /// </summary>
        public static readonly string TOPIC = "MappedHealthProviderSensorsValue";    
    }
}
