/*
 * Immutable event carrying a batch of active sensors for one provider, keyed by string.
 */
namespace Ixdalin.BelraRo.Akka.Messages.Events;
using System.Collections.Generic;
using System.Linq;
using Ixdalin.Foundation;
using Ixdalin.BelraRo.Akka.DTO.Interface;

public record MappedHealthProviderSensorsValue
{
    private readonly string _providerID;
    private readonly IReadOnlyDictionary<string, IHealthProviderActiveSensor> _sensors;

    public MappedHealthProviderSensorsValue(
        string providerID,
        IEnumerable<KeyValuePair<string, IHealthProviderActiveSensor>> sensors)
    {
        _providerID = providerID;
        // ToDictionary copies the pairs into a new dictionary, so later changes to the caller's
        // source are not seen; a duplicate or null key makes it throw.
        var dict = sensors.ThrowIfNull(nameof(sensors)).ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
        _sensors = new Ixdalin.Foundation.Collections.Generic.ReadOnlyDictionary<string, IHealthProviderActiveSensor>(dict);
    }

    public string ProviderID
    {
        get { return _providerID; }
    }

    public IReadOnlyDictionary<string, IHealthProviderActiveSensor> Sensors
    {
        get { return _sensors; }
    }
}
