/*
 * Event carrying one provider's metric readings keyed by name, copied into a dictionary at
 * construction.
 */
using Ixdalin.Foundation;
using Ixdalin.Foundation.Collections.Generic;
using HealthMonitor.Akka.DTO.Interface;
using System.Collections.Generic;
using System.Linq;

namespace HealthMonitor.Akka.Messages.Events
{
    public record MetricsReadingReceived
    {
        public MetricsReadingReceived(string provider, IEnumerable<KeyValuePair<string, IMetricReadingDetails>> readings)
        {
            Provider = provider.ThrowIfNull(nameof(provider));
            // ToDictionary copies the pairs, so later changes to the source do not reach Readings.
            // A duplicate or null key throws.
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
