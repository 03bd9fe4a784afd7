/*
 * Immutable event tying one active sensor reading to the provider it came from; the constructor
 * stores both values without checks, so either may be null.
 */
using Ixdalin.BelraRo.Akka.DTO.Interface;

namespace Ixdalin.BelraRo.Akka.Messages.Events;
public record MappedHealthProviderSensorValue
{
    private readonly string _providerID;
    private readonly IHealthProviderActiveSensor _sensor;

    public MappedHealthProviderSensorValue(
        string providerID,
        IHealthProviderActiveSensor sensor)
    {
        _providerID = providerID;
        _sensor = sensor;
    }

    public string ProviderID
    {
        get { return _providerID; }
    }

    public IHealthProviderActiveSensor Sensor
    {
        get { return _sensor; }
    }
}
