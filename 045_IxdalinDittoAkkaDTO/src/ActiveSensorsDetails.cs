/*
 * Immutable snapshot of active sensors keyed by string, built by copying any sequence of key-value
 * pairs into a new dictionary and exposing it read-only.
 */
using System.Collections.Generic;
using System.Linq;
using Ixdalin.Ditto.Akka.DTO.Interface;
using Ixdalin.Foundation;
using Ixdalin.Foundation.Collections.Generic;

namespace Ixdalin.Ditto.Akka.DTO
{
    public record ActiveSensorsDetails : IActiveSensorsDetails
    {
        private readonly IReadOnlyDictionary<string, IActiveSensorDetails> _sensors;

        public ActiveSensorsDetails(IEnumerable<KeyValuePair<string, IActiveSensorDetails>> software)
        {
            // ToDictionary builds a fresh copy, so later changes to the caller's source don't
            // reach Sensors. A duplicate key throws ArgumentException, and keys are not checked
            // against each value's SensorID.
            var dic = software.ThrowIfNull(nameof(software))
                              .ToDictionary(kvp => kvp.Key, kvp => kvp.Value);

            _sensors = new ReadOnlyDictionary<string, IActiveSensorDetails>(dic);
        }

        public IReadOnlyDictionary<string, IActiveSensorDetails> Sensors => _sensors;
    }
}
