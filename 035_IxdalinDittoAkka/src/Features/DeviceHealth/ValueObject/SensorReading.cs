/*
 * Wraps one sensor reading DTO and turns it into the nested ActiveSensorReading. A reading is
 * valid only with a non-empty id and non-null value and rating. CreatePayloadObject returns null
 * when invalid, TryCreatePayloadObject returns false, and CreatePayload serializes the object
 * without nulls.
 */
using Ixdalin.Ditto.Akka.Features.DeviceHealth.Payloads;
using Ixdalin.Ditto.Akka.ValueObject.Contract;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Ixdalin.Ditto.Akka.Features.DeviceHealth.ValueObject;

internal sealed class SensorReading : IPayload<JObject>, IPayloadObject<ActiveSensorDescription.ActiveSensorReading>
{
    public SensorReading(DTOs.SensorReadingDetails sensor)
    {
        ArgumentNullException.ThrowIfNull(sensor, nameof(sensor));

        SensorId = sensor.SensorId;
        Value = sensor.Value;
        Rating = sensor.Rating;
    }

    public string SensorId { get; }
    public string Value { get; }
    public string Rating { get; }

    public JObject CreatePayload()
    {
        return CreatePayloadObject().ToJObject(NullValueHandling.Ignore);
    }

    public ActiveSensorDescription.ActiveSensorReading CreatePayloadObject()
    {
        return ActiveSensorIsValid() ? BuildPayloadObject() : null!;
    }

    /// <summary>
    /// Catches any exception and reports false, leaving the out value null.
    /// </summary>
    public bool TryCreatePayloadObject(out ActiveSensorDescription.ActiveSensorReading payloadObject)
    {
        payloadObject = null!;

        try
        {
            if (!ActiveSensorIsValid())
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

    /// <summary>
    /// Public because SensorsReading filters its entries with it; empty Value or Rating strings
    /// still count as valid.
    /// </summary>
    public bool ActiveSensorIsValid()
    {
        return !string.IsNullOrEmpty(SensorId) && Value is not null && Rating is not null;
    }

    private ActiveSensorDescription.ActiveSensorReading BuildPayloadObject()
    {
        // Copies only value and rating; the id stays as the map key outside.
        return new()
        {
            Value = Value,
            Rating = Rating
        };
    }
}
