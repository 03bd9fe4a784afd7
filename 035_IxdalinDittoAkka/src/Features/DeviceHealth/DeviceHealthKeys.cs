/*
 * Field names and the definition id of the DeviceHealth feature; Definition takes the
 * namespace:name:version form of a Ditto feature definition. The Sensor keys name the fields of
 * one sensor entry, which reuses updateInterval at its own level.
 */
namespace Ixdalin.Ditto.Akka.Features.DeviceHealth
{
    internal struct DeviceHealthKeys
    {
        public const string Definition = "com.ixdalin.io.devicehealth:DeviceHealth:1.0.0";
        public const string State = "state";
        public const string LastPing = "lastPing";
        public const string UpdateInterval = "updateInterval";
        public const string ActiveSensors = "activeSensors";
        public const string AvailableSensors = "availableSensors";

        public struct Sensor
        {
            public const string Value = "value";
            public const string Rating = "rating";
            public const string Unit = "unit";
            public const string UpdateInterval = "updateInterval";
            public const string Category = "category";
        }
    }
}
