/*
 * Snapshot of a provider's state, its ping time and its metric readings keyed by name. The metrics
 * are copied into a new dictionary, so later changes to the source sequence do not reach it, and
 * duplicate keys make ToDictionary throw an ArgumentException.
 */
using Ixdalin.Foundation;
using Ixdalin.Foundation.Collections.Generic;
using HealthMonitor.Akka.DTO.Interface;

namespace HealthMonitor.Akka.DTO;

public record StatusDetails : IStatusDetails
{
    public StatusDetails(ProviderState state, DateTimeOffset ping, IEnumerable<KeyValuePair<string, IMetricReadingDetails>> metrics)
    {
        Ping = ping;
        State = state;
        var metricsDictionary = metrics.ThrowIfNull(nameof(metrics)).ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
        Metrics = new ReadOnlyDictionary<string, IMetricReadingDetails>(metricsDictionary);
    }

    public DateTimeOffset Ping { get; }

    public ProviderState State { get; }

    public IReadOnlyDictionary<string, IMetricReadingDetails> Metrics { get; }
}
