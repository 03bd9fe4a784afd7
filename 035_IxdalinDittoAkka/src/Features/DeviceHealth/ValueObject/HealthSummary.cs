/*
 * Builds the device health JSON from state, ping, interval and two keyed sensor maps. The
 * constructor wraps each reading DTO in a SensorReading and each configuration DTO in a
 * SensorConfiguration. CreatePayload keeps only the entries whose wrapper reports valid, turns
 * them into ActiveSensorDescription and AvailableSensorDescription maps, and hands everything to
 * DeviceHealthPayload for serialization.
 */
using Akka.Util.Internal;
using Ixdalin.Ditto.Akka.Features.DeviceHealth.Payloads;
using Ixdalin.Ditto.Akka.ValueObject.Contract;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Immutable;

namespace Ixdalin.Ditto.Akka.Features.DeviceHealth.ValueObject;

internal sealed class HealthSummary : IPayload<JObject>
{
    public HealthSummary(string state, string ping, int updateInterval, IReadOnlyDictionary<string, DTOs.SensorReadingDetails> sensorsReadings, IReadOnlyDictionary<string, DTOs.SensorConfigurationDetails> sensorsConfigurations)
    {
        ArgumentNullException.ThrowIfNull(state, nameof(state));
        ArgumentNullException.ThrowIfNull(ping, nameof(ping));
        ArgumentNullException.ThrowIfNull(updateInterval, nameof(updateInterval));
        ArgumentNullException.ThrowIfNull(sensorsReadings, nameof(sensorsReadings));
        ArgumentNullException.ThrowIfNull(sensorsConfigurations, nameof(sensorsConfigurations));

        State = state;
        Ping = ping;
        UpdateInterval = updateInterval;
        // Copies into new mutable dictionaries with the same keys; a null DTO value makes the
        // wrapper constructor throw.
        SensorsReadings = sensorsReadings.ToDictionary(kvp => kvp.Key, kvp => new SensorReading(kvp.Value));
        SensorsConfigurations = sensorsConfigurations.ToDictionary(kvp => kvp.Key, kvp => new SensorConfiguration(kvp.Value));
    }

    public string State { get; }
    public string Ping { get; }
    public int UpdateInterval { get; }
    public IDictionary<string, SensorReading> SensorsReadings { get; }
    public IDictionary<string, SensorConfiguration> SensorsConfigurations { get; }

    public JObject CreatePayload()
    {
        var activeSensors = new Dictionary<string, ActiveSensorDescription>();
        var availableSensors = new Dictionary<string, AvailableSensorDescription>();

        // TryCreatePayloadObject only filters and its out value is thrown away;
        // CreatePayloadObject builds the object again. An entry with an empty sensor id or a null
        // value or rating is dropped.
        SensorsReadings.Where(kvp => kvp.Value.TryCreatePayloadObject(out var reading))
        .ForEach(kv =>
        {
            var sensorObject = new ActiveSensorDescription { Value = kv.Value.CreatePayloadObject()! };

            activeSensors.Add(kv.Key, sensorObject);
        });

        // Replaces the empty map made above with the valid configurations only.
        availableSensors = SensorsConfigurations.Where(kvp => kvp.Value.TryCreatePayloadObject(out var config))
        .ToDictionary(kvp => kvp.Key, kvp => kvp.Value.CreatePayloadObject()!);

        // The int interval becomes text for the status, for example 30 gives "30".
        var payload = new DeviceHealthPayload(State, Ping, UpdateInterval.ToString(), activeSensors, availableSensors);

        // Null properties are left out of the resulting JObject.
        return payload.ToJObject(NullValueHandling.Ignore);
    }
}
