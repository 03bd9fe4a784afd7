/*
 * Immutable snapshot of available sensors keyed by string; the incoming pairs are copied into a
 * new dictionary and exposed read-only through Sensors.
 */
using System.Collections.Generic;
using System.Linq;
using Ixdalin.Ditto.Akka.DTO.Interface;
using Ixdalin.Foundation;
using Ixdalin.Foundation.Collections.Generic;

namespace Ixdalin.Ditto.Akka.DTO
{
    public record AvailableSensorsDetails : IAvailableSensorsDetails
    {
        private readonly IReadOnlyDictionary<string, IAvailableSensorDetails> _sensors;

        public AvailableSensorsDetails(IEnumerable<KeyValuePair<string, IAvailableSensorDetails>> software)
        {
            // The copy is independent of the caller's sequence. A repeated key makes ToDictionary
            // throw, and nothing ties a key to the SensorID inside its value.
            var dic = software.ThrowIfNull(nameof(software))
                              .ToDictionary(kvp => kvp.Key, kvp => kvp.Value);

            _sensors = new ReadOnlyDictionary<string, IAvailableSensorDetails>(dic);
        }

        public IReadOnlyDictionary<string, IAvailableSensorDetails> Sensors => _sensors;
    }
}
