/*
 * Event reporting one active sensor's reading for a named provider. The constructor rejects a null
 * sensor and the base rejects a null provider, so both getters return what was passed in.
 */
using Ixdalin.BelraRo.Akka.Features.Health.DTOs;
using Ixdalin.BelraRo.Akka.Features.Health.Messages.Events.Contract;

namespace Ixdalin.BelraRo.Akka.Features.Health.Messages.Events;

public record MappedHealthProviderSensorValue : MappedHealthEvent<Guid>
{
    /// <summary>
    /// The topic string is the record's own type name.
    /// </summary>
    public static readonly string TOPIC = nameof(MappedHealthProviderSensorValue);

    private readonly HealthProviderActiveSensor sensor;

    public MappedHealthProviderSensorValue(Guid correlationId, string provider, HealthProviderActiveSensor sensor) :
        base(correlationId, provider)
    {
        ArgumentNullException.ThrowIfNull(sensor, nameof(sensor));

        this.sensor = sensor;
    }

    public HealthProviderActiveSensor Sensor => sensor;
}
