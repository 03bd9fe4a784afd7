/*
 * Wraps a keyed map of reading DTOs and produces a map of ActiveSensorDescription from the valid
 * ones. CreatePayload serializes that map with a serializer that drops nulls, so the sensor keys
 * become JSON property names. An empty input map gives an empty immutable dictionary, which
 * serializes to {}.
 */
using Akka.Event;
using Ixdalin.Ditto.Akka.Features.DeviceHealth.Payloads;
using Ixdalin.Ditto.Akka.ValueObject.Contract;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Immutable;

namespace Ixdalin.Ditto.Akka.Features.DeviceHealth.ValueObject;

internal sealed class SensorsReading : IPayload<JObject>, IPayloadObject<IDictionary<string, ActiveSensorDescription>>
{
    public SensorsReading(IReadOnlyDictionary<string, DTOs.SensorReadingDetails> sensors)
    {
        ArgumentNullException.ThrowIfNull(sensors, nameof(sensors));

        SensorsReadings = sensors.ToDictionary(kvp => kvp.Key, kvp => new SensorReading(kvp.Value));
    }

    public IDictionary<string, SensorReading> SensorsReadings { get; }

    public JObject CreatePayload()
    {
        return (JObject)JToken.FromObject(
            CreatePayloadObject(),
            new JsonSerializer()
            {
                NullValueHandling = NullValueHandling.Ignore
            });
    }

    public IDictionary<string, ActiveSensorDescription> CreatePayloadObject()
    {
        return ActiveSensorsIsValid() 
            ? BuildPayloadObject() 
            : ImmutableDictionary<string, ActiveSensorDescription>.Empty;
    }

    /// <summary>
    /// False only for an empty map or an exception; if every reading is invalid the result is still
    /// true with an empty map.
    /// </summary>
    public bool TryCreatePayloadObject(out IDictionary<string, ActiveSensorDescription> payloadObject)
    {
        payloadObject = ImmutableDictionary<string, ActiveSensorDescription>.Empty;

        try
        {
            if (!ActiveSensorsIsValid())
            {
                return false;
            }

            payloadObject = BuildPayloadObject();

            return true;
        }
        catch
        {
            return false;
        }
    }

    private bool ActiveSensorsIsValid()
    {
        // Checks only that entries exist, not that any reading is valid.
        return SensorsReadings.Any();
    }

    private IDictionary<string, ActiveSensorDescription> BuildPayloadObject()
    {
        // Filters each reading with ActiveSensorIsValid and builds the nested reading inline. For
        // {"a": valid, "b": null rating} only "a" is kept.
        return SensorsReadings
            .Where(kvp => kvp.Value.ActiveSensorIsValid())
            .ToDictionary(kvp => kvp.Key, kvp => new ActiveSensorDescription
            {
                Value = new()
                {
                    Value = kvp.Value.Value,
                    Rating = kvp.Value.Rating
                }
            });
    }
}
