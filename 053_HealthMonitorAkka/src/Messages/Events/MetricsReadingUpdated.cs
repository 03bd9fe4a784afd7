/*
 * Event with the same content as MetricsReadingReceived: a provider name and its metric readings
 * keyed by name, captured when the event is built.
 */
using Ixdalin.Foundation;
using Ixdalin.Foundation.Collections.Generic;
using HealthMonitor.Akka.DTO.Interface;
using System.Collections.Generic;
using System.Linq;

namespace HealthMonitor.Akka.Messages.Events
{
    public record MetricsReadingUpdated
    {
        public MetricsReadingUpdated(string provider, IEnumerable<KeyValuePair<string, IMetricReadingDetails>> readings)
        {
            Provider = provider.ThrowIfNull(nameof(provider));
            // Copying through ToDictionary makes a duplicate or null key throw and keeps Readings
            // independent of the caller's sequence.
            var _readings = readings.ThrowIfNull(nameof(readings))
                .ToDictionary(
                    kvp => kvp.Key,
                    kvp => kvp.Value);

            Readings = new ReadOnlyDictionary<string, IMetricReadingDetails>(_readings);
        }

        public string Provider { get; }

        public IReadOnlyDictionary<string, IMetricReadingDetails> Readings { get; }
    }
}
