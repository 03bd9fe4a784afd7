/*
 * Holds the Ditto feature paths that payloads are written to, and the top-level keys of a Ditto
 * protocol message: topic, headers, path and value.
 */
namespace Ixdalin.Ditto.Akka
{
    internal struct DittoInfo
    {
        public struct Features
        {
            public struct Path
            {
                public const string TypePlate = "/features/TypePlate";
                public const string NetworkInterfaces = "/features/NetworkInterfaces";
                public const string HardwareDrives = "/features/HardwareDrives";
                public const string SoftwareUpdatable = "/features/SoftwareUpdatable";
                /// <summary>
                /// These three point inside the SoftwareUpdatable feature at properties/status, so
                /// a payload there addresses a single status property rather than the whole
                /// feature.
                /// </summary>
                public const string SoftwareUpdatableInstalledDependencies = "/features/SoftwareUpdatable/properties/status/installedDependencies";
                public const string SoftwareUpdatableLastOperation = "/features/SoftwareUpdatable/properties/status/lastOperation";
                public const string SoftwareUpdatableLastFailedOperation = "/features/SoftwareUpdatable/properties/status/lastFailedOperation";
                /// <summary>
                /// The DeviceHealth paths hold the literal token {ProviderID}, and the sensor value
                /// path also holds {SensorID}. These strings are therefore templates that need
                /// those parts filled in before use.
                /// </summary>
                public const string DeviceHealth = "/features/DeviceHealth:{ProviderID}";
                public const string DeviceHealthState = "/features/DeviceHealth:{ProviderID}/properties/status/state";
                public const string DeviceHealthLastPing = "/features/DeviceHealth:{ProviderID}/properties/status/lastPing";
                public const string DeviceHealthSensorValue = "/features/DeviceHealth:{ProviderID}/properties/status/activeSensors/{SensorID}/value";
            }
        }

        public struct Key
        {
            public const string Topic = "topic";
            public const string Headers = "headers";
            public const string Path = "path";
            public const string Value = "value";
        }
    }
}
