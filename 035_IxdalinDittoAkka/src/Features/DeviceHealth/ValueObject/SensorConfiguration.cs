/*
 * Wraps one sensor configuration DTO and turns it into an AvailableSensorDescription. A
 * configuration counts as valid only with a non-empty id and non-null unit and category.
 * CreatePayloadObject returns null when invalid, TryCreatePayloadObject reports this as false, and
 * CreatePayload serializes the object without nulls.
 */
using Ixdalin.Ditto.Akka.Features.DeviceHealth.Payloads;
using Ixdalin.Ditto.Akka.ValueObject.Contract;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Ixdalin.Ditto.Akka.Features.DeviceHealth.ValueObject;

internal sealed class SensorConfiguration : IPayload<JObject>, IPayloadObject<AvailableSensorDescription>
{
    public SensorConfiguration(DTOs.SensorConfigurationDetails sensor)
    {
        ArgumentNullException.ThrowIfNull(sensor, nameof(sensor));
        SensorId = sensor.SensorId;
        Unit = sensor.Unit;
        UpdateInterval = sensor.UpdateInterval;
        Category = sensor.Category;
    }

    public string SensorId { get; }
    public string Unit { get; }
    public int UpdateInterval { get; }
    public string Category { get; }

    public JObject CreatePayload()
    {
        return CreatePayloadObject().ToJObject(NullValueHandling.Ignore);
    }

    public AvailableSensorDescription CreatePayloadObject()
    {
        return AvailableSensorIsValid() ? BuildPayloadObject() : null!;
    }

    /// <summary>
    /// Any exception while building turns into false with a null out value instead of escaping.
    /// </summary>
    public bool TryCreatePayloadObject(out AvailableSensorDescription payloadObject)
    {
        payloadObject = null!;

        try
        {
            if (!AvailableSensorIsValid())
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

    private bool AvailableSensorIsValid()
    {
        // Empty strings pass for Unit and Category, and UpdateInterval is not checked, so 0 or
        // negative values go through.
        return !string.IsNullOrEmpty(SensorId) && Unit is not null && Category is not null;
    }

    /// <summary>
    /// SensorId is not copied because the outer dictionary key identifies the sensor.
    /// </summary>
    private AvailableSensorDescription BuildPayloadObject()
    {
        return new AvailableSensorDescription
        {
            UpdateInterval = UpdateInterval,
            Unit = Unit,
            Category = Category
        };
    }
}
