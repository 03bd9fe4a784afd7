/*
 * Command record that carries one sensor reading together with the fields passed to its
 * MapToDittoWithProviderId base; the constructor checks its input first, so Sensor is never null
 * on a built instance.
 */
namespace Ixdalin.Ditto.Akka.Features.DeviceHealth.Messages.Commands;

using System;
using Ixdalin.Ditto.Akka.Features.DeviceHealth.DTOs;
using Ixdalin.Ditto.Akka.Messages.Commands.Contract;

public record MapDeviceHealthActiveSensorProperty : MapToDittoWithProviderId
{
    public MapDeviceHealthActiveSensorProperty(Guid correlationId, string thingId, DittoCommand command,
        string? providerId, SensorReadingDetails? sensor) : base(correlationId,
        thingId, command, providerId)
    {
        ArgumentNullException.ThrowIfNull(sensor, nameof(sensor));
        // A SensorId that is null, empty or whitespace is also rejected, with
        // ArgumentNullException.
        if (string.IsNullOrWhiteSpace(sensor.SensorId))
        {
            throw new ArgumentNullException();
        }

        Sensor = sensor;
    }

    public SensorReadingDetails? Sensor { get; }
}
