/*
 * Serialization shape of the device health function block: the constructor stamps a fixed
 * definition and puts all five values under Properties.Status. DeviceHealthStatus maps them to
 * lower camel-case JSON keys.
 */
using Ixdalin.Ditto.Akka.Payloads.Contract;
using Newtonsoft.Json;

namespace Ixdalin.Ditto.Akka.Features.DeviceHealth.Payloads;

internal sealed class DeviceHealthPayload : DittoFunctionBlock
{
    public DeviceHealthPayload(
        string state,
        string lastPing,
        string updateInterval,
        IDictionary<string, ActiveSensorDescription> activeSensors,
        IDictionary<string, AvailableSensorDescription> availableSensors)
    {
        // The definition string is fixed, so every payload built here carries the same definition
        // and version.
        Definition = new DittoDefinition<string>("com.ixdalin.io.devicehealth:DeviceHealth:1.0.0");
        // Status is the only content of Properties; the update interval arrives already as text.
        Properties = new DeviceHealthProperties
        {
            Status = new DeviceHealthStatus
            {
                State = state,
                LastPing = lastPing,
                UpdateInterval = updateInterval,
                ActiveSensors = activeSensors,
                AvailableSensors = availableSensors
            }
        };
    }
}

internal sealed class DeviceHealthProperties : DittoProperties
{
    public DeviceHealthProperties()
    {
    }
}

internal sealed class DeviceHealthStatus : DittoStatus
{
    /// <summary>
    /// These JsonProperty names fix the JSON keys; renaming a C# property leaves the output
    /// unchanged.
    /// </summary>
    [JsonProperty("state")]
    public string State { get; set; }

    [JsonProperty("lastPing")]
    public string LastPing { get; set; }

    [JsonProperty("updateInterval")]
    public string UpdateInterval { get; set; }

    /// <summary>
    /// Maps keyed by sensor key, serialized as JSON objects rather than arrays.
    /// </summary>
    [JsonProperty("activeSensors")]
    public IDictionary<string, ActiveSensorDescription> ActiveSensors { get; set; }

    [JsonProperty("availableSensors")]
    public IDictionary<string, AvailableSensorDescription> AvailableSensors { get; set; }

    public DeviceHealthStatus()
    {
    }
}
