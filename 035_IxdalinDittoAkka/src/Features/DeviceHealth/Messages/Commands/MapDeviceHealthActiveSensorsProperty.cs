/*
 * Command record that carries a set of string-keyed sensor readings together with the fields
 * passed to its MapToDittoWithProviderId base.
 */
namespace Ixdalin.Ditto.Akka.Features.DeviceHealth.Messages.Commands;

using System;
using System.Collections.Generic;
using System.Linq;
using Ixdalin.Ditto.Akka.Features.DeviceHealth.DTOs;
using Ixdalin.Ditto.Akka.Messages.Commands.Contract;

public record MapDeviceHealthActiveSensorsProperty :
    MapToDittoWithProviderId
{
    public MapDeviceHealthActiveSensorsProperty(Guid correlationId, string thingId, DittoCommand command,
        string? providerId, IEnumerable<KeyValuePair<string, SensorReadingDetails>>? sensors) : base(correlationId,
        thingId, command, providerId)
    {
        ArgumentNullException.ThrowIfNull(sensors, nameof(sensors));
        // Copies the pairs into a new dictionary, so later changes to the caller's sequence never
        // reach Sensors; a repeated or null key throws from ToDictionary.
        Sensors = sensors.ToDictionary(kvp => kvp.Key, kvp => kvp.Value).AsReadOnly();
    }

    public IReadOnlyDictionary<string, SensorReadingDetails>? Sensors { get; }
}
