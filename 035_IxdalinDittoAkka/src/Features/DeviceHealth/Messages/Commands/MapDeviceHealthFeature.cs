/*
 * Command record that bundles a device's health data: state, ping, update interval, and
 * string-keyed sensor readings and sensor configurations. The constructor rejects any null
 * reference argument before assigning anything. It then copies both sensor sequences into
 * read-only dictionaries through one generic helper. A built instance therefore holds non-null
 * values in every property, even though the property types are nullable.
 */
namespace Ixdalin.Ditto.Akka.Features.DeviceHealth.Messages.Commands;

using System;
using System.Collections.Generic;
using System.Linq;
using Ixdalin.Ditto.Akka.Features.DeviceHealth.DTOs;
using Ixdalin.Ditto.Akka.Messages.Commands.Contract;

public record MapDeviceHealthFeature :
    MapToDittoWithProviderId
{
    public MapDeviceHealthFeature(Guid correlationId, string thingId, DittoCommand command, string? providerId,
        string? state, string? ping, int updateInterval,
        IEnumerable<KeyValuePair<string, SensorReadingDetails>>? sensorsReadings,
        IEnumerable<KeyValuePair<string, SensorConfigurationDetails>>? sensorsConfigurations) : base(correlationId,
        thingId, command, providerId)
    {
        ArgumentNullException.ThrowIfNull(state, nameof(state));
        ArgumentNullException.ThrowIfNull(ping, nameof(ping));
        ArgumentNullException.ThrowIfNull(updateInterval, nameof(updateInterval));
        ArgumentNullException.ThrowIfNull(sensorsReadings, nameof(sensorsReadings));
        ArgumentNullException.ThrowIfNull(sensorsConfigurations, nameof(sensorsConfigurations));

        State = state;
        Ping = ping;
        UpdateInterval = updateInterval;
        // Readings and configurations are converted separately, and nothing checks that their key
        // sets match.
        SensorsReadings = ConvertToReadOnlyDictionary(sensorsReadings);
        SensorsConfigurations = ConvertToReadOnlyDictionary(sensorsConfigurations);
    }

    public string? State { get; }

    public string? Ping { get; }

    public int UpdateInterval { get; }

    public IReadOnlyDictionary<string, SensorReadingDetails>? SensorsReadings { get; }

    public IReadOnlyDictionary<string, SensorConfigurationDetails>? SensorsConfigurations { get; }

    /// <summary>
    /// Builds a new dictionary from the pairs and wraps it read-only; duplicate or null keys throw
    /// from ToDictionary, so the constructor fails on them.
    /// </summary>
    private static IReadOnlyDictionary<string, T>? ConvertToReadOnlyDictionary<T>(
        IEnumerable<KeyValuePair<string, T>>? sensors)
    {
        ArgumentNullException.ThrowIfNull(sensors, nameof(sensors));
        return sensors.ToDictionary(kvp => kvp.Key, kvp => kvp.Value).AsReadOnly();
    }
}
