/*
 * JSON shapes for the sensors in the device health status. An active sensor nests its reading
 * under "value", giving {"value":{"value":…,"rating":…}}; an available sensor lists unit, an
 * integer update interval and category.
 */
using Ixdalin.Ditto.Akka.Payloads.Contract;
using Newtonsoft.Json;

namespace Ixdalin.Ditto.Akka.Features.DeviceHealth.Payloads;

internal sealed class ActiveSensorDescription : DittoDataType
{
    [JsonProperty("value")]
    public ActiveSensorReading Value { get; set; }

    public ActiveSensorDescription()
    {
    }

    /// <summary>
    /// The inner reading type that ActiveSensorDescription.Value holds.
    /// </summary>
    internal class ActiveSensorReading : DittoDataType
    {
        [JsonProperty("value")]
        public string Value { get; set; }

        [JsonProperty("rating")]
        public string Rating { get; set; }

        public ActiveSensorReading()
        {
        }
    }
}

internal sealed class AvailableSensorDescription : DittoDataType
{
    [JsonProperty("unit")]
    public string Unit { get; set; }

    /// <summary>
    /// A plain int, unlike the string update interval on the status.
    /// </summary>
    [JsonProperty("updateInterval")]
    public int UpdateInterval { get; set; }

    [JsonProperty("category")]
    public string Category { get; set; }

    public AvailableSensorDescription()
    {
    }
}
