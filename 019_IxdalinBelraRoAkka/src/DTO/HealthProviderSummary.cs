/*
 * Immutable snapshot of a health provider: its update interval, state and last ping time, plus
 * active and available sensors keyed by string. The constructor copies each incoming key/value
 * sequence into a new dictionary before wrapping it read-only, so later changes to the caller's
 * collection do not show up in the record.
 */
using Ixdalin.BelraRo.Akka.DTO.Interface;
using Ixdalin.Foundation;
using Ixdalin.Foundation.Collections.Generic;

namespace Ixdalin.BelraRo.Akka.DTO;

public record HealthProviderSummary : IHealthProviderSummary
{
    #region Properties

    /// <summary>
    /// updateInterval
    /// </summary>
    public int UpdateInterval { get; }

    /// <summary>
    /// state
    /// </summary>
    public BelraRoHealthProviderState State { get; }

    /// <summary>
    /// lastPing
    /// </summary>
    public DateTimeOffset LastPing { get; }

    /// <summary>
    /// activeSensors
    /// </summary>
    public IReadOnlyDictionary<string, IHealthProviderActiveSensor> ActiveSensors { get; }

    /// <summary>
    /// availableSensors
    /// </summary>
    public IReadOnlyDictionary<string, IHealthProviderAvailableSensor> AvailableSensors { get; }
    #endregion
    
    #region Constructor

    public HealthProviderSummary(int updateInterval, BelraRoHealthProviderState state, DateTimeOffset lastPing, IEnumerable<KeyValuePair<string, IHealthProviderActiveSensor>> activeSensors, IEnumerable<KeyValuePair<string, IHealthProviderAvailableSensor>> availableSensors)
    {
        UpdateInterval   = updateInterval;
        State            = state;
        LastPing         = lastPing;
        // ToDictionary throws ArgumentException on a repeated key and also throws on a null key,
        // so each sensor name must appear once and be non-null.
        ActiveSensors    = new ReadOnlyDictionary<string, IHealthProviderActiveSensor>(activeSensors.ThrowIfNull(nameof(activeSensors)).ToDictionary(kvp => kvp.Key, kvp => kvp.Value));
        AvailableSensors = new ReadOnlyDictionary<string, IHealthProviderAvailableSensor>(availableSensors.ThrowIfNull(nameof(availableSensors)).ToDictionary(kvp => kvp.Key, kvp => kvp.Value));
    }

    #endregion
}
