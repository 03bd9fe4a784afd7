/*
 * Builds the device health feature. The constructor nests state, last ping, update interval and
 * two sensor maps into DeviceHealthStatus, wraps that in DeviceHealthProperties, and sets a fixed
 * one-entry definition. The sensor maps are stored as given, keyed by the caller's names, and are
 * written as JSON objects under activeSensors and availableSensors. The sensor description classes
 * derive from DataType and hold only strings.
 */
using Ixdalin.Ditto.Akka.Payloads.Contract;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Ixdalin.Ditto.Akka.Payloads.Features
{
    internal class DeviceHealthFeature : FunctionBlock
    {
        public DeviceHealthFeature(
            string state,
            string lastPing,
            string updateInterval,
            IDictionary<string, ActiveSensorDescription> activeSensors,
            IDictionary<string, AvailableSensorDescription> availableSensors)
        {
            // Because this list is not empty, ShouldSerializeDefinition keeps the definition key
            // in the output.
            Definition = new List<string> { "com.ixdalin.io.devicehealth:DeviceHealth:1.0.0" };

            // Properties and Status are typed as the contract bases, but Json.NET writes the
            // members of the runtime types assigned here.
            Properties =
                new DeviceHealthProperties
                {
                    Status =
                        new DeviceHealthStatus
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

    internal class DeviceHealthProperties : Properties
    {
        /// <summary>
        /// Adds no members; it only gives the device health properties block its own type.
        /// </summary>
        public DeviceHealthProperties() { }
    }

    internal class DeviceHealthStatus : Status
    {
        [JsonProperty("state")]
        public string State { get; set; }
        [JsonProperty("lastPing")]
        public string LastPing { get; set; }
        [JsonProperty("updateInterval")]
        public string UpdateInterval { get; set; }
        [JsonProperty("activeSensors")]
        public IDictionary<string, ActiveSensorDescription> ActiveSensors { get; set; }
        [JsonProperty("availableSensors")]
        public IDictionary<string, AvailableSensorDescription> AvailableSensors { get; set; }
    }

    internal class ActiveSensorDescription : DataType
    {
        /// <summary>
        /// The reading nests inside a second value key, so an entry is written as {"value":
        /// {"value": ..., "rating": ...}}.
        /// </summary>
        [JsonProperty("value")]
        public ActiveSensorReading Value { get; set; }

        internal class ActiveSensorReading : DataType
        {
            [JsonProperty("value")]
            public string Value { get; set; }
            [JsonProperty("rating")]
            public string Rating { get; set; }
        }
    }

    internal class AvailableSensorDescription : DataType
    {
        [JsonProperty("unit")]
        public string Unit { get; set; }
        [JsonProperty("updateInterval")]
        public string UpdateInterval { get; set; }
        [JsonProperty("category")]
        public string Category { get; set; }
    }
}
