/*
 * Holds the JSON property names and feature definition ids used to build digital twin features.
 * The empty structs serve only as nested namespaces, so a key reads as a path such as
 * DigitalTwinInfo.TypePlateInfo.Key.Manufacturer. Each group repeats common names like name or
 * version, so one feature's keys can change without touching another's. Being const, the values
 * are compiled into every place that uses them.
 */
namespace Ixdalin.Ditto.Akka
{
    internal struct DigitalTwinInfo
    {
        /// <summary>
        /// Property names at feature level, such as definition and properties; status matches the
        /// properties/status segment seen in the DittoInfo paths.
        /// </summary>
        public struct Key
        {
            public const string Definition = "definition";
            public const string Properties = "properties";
            public const string Status = "status";
            public const string Certificate = "certificate";
            public const string Modes = "modes";
        }

        public struct NetworkInterfaceInfo
        {
            public struct Key
            {
                public const string Interfaces = "interfaces";
                /// <summary>
                /// JSON property names are case sensitive, so these values must keep their exact
                /// casing, for example iPv6 with a lowercase i.
                /// </summary>
                public const string IPv6 = "iPv6";
                public const string IPv4 = "iPv4";
                public const string MAC = "mac";
                public const string Name = "name";
                public const string Description = "description";
            }
        }

        public struct HardDrivesInfo
        {
            public struct Key
            {
                public const string HardDrives = "hardDrives";
                public const string Name = "name";
                public const string VolumeLabel = "volumeLabel";
                public const string SizeInGB = "sizeInGB";
            }
        }

        public struct SoftwareModule
        {
            public struct Key
            {
                public const string Name = "name";
                public const string Version = "version";
            }
        }

        public struct SoftwareUpdatableInfo
        {
            /// <summary>
            /// A feature definition id in namespace:name:version form; changing the version part
            /// changes which definition the feature declares.
            /// </summary>
            public const string Definition = "org.eclipse.hawkbit.swupdatable:SoftwareUpdatable:2.0.0";

            public struct Key
            {
                public const string SoftwareModuleType = "softwareModuleType";
                public const string InstalledDependencies = "installedDependencies";
                public const string ContextDependencies = "contextDependencies";
                public const string CorrelactionId = "correlationId";
                public const string SoftwareModules = "softwareModules";
                public const string SoftwareModule = "softwareModule";
                public const string Name = "name";
                public const string Version = "version";
                public const string Artifacts = "artifacts";
                public const string Download = "download";
                /// <summary>
                /// HTTP and HTTPS stay upper case, unlike the other keys in this group, and must be
                /// written exactly so.
                /// </summary>
                public const string HTTP = "HTTP";
                public const string HTTPS = "HTTPS";
                public const string URL = "url";
                public const string Metadata = "metadata";
                public const string Timeout = "timeout";
            }
        }

        /// <summary>
        /// Keys for an operation status object, which carries the correlationId, status details and
        /// the software module it concerns.
        /// </summary>
        public struct OperationStatusInfo
        {
            public struct Key
            {
                public const string CorrelactionId = "correlationId";
                public const string Status = "status";
                public const string Message = "message";
                public const string StatusCode = "statusCode";
                public const string SoftwareModule = "softwareModule";
            }
        }

        public struct TypePlateInfo
        {
            /// <summary>
            /// Same namespace:name:version form as the other definition ids, for the type plate
            /// feature.
            /// </summary>
            public const string Definition = "com.ixdalin.io:TypePlate:1.0.0";

            public struct Key
            {
                public const string TypePlate = "typePlate";
                public const string TypePlateType = "typePlateType";
                public const string Manufacturer = "manufacturer";
                public const string SerialNumber = "serialNumber";
                public const string Details = "details";
                public const string SystemSKU = "systemSKU";
                public const string CTN = "ctn";
                public const string FamilyName = "familyName";
                public const string ChassisType = "chassisType";
                public const string HostName = "hostName";
                public const string CPU = "cpu";
                public const string RAM = "ram";
            }
        }

        public struct DependencyDescriptionInfo
        {
            public struct Key
            {
                public const string Name = "name";
                public const string Version = "version";
                public const string Group = "group";
                public const string Type = "type";
            }
        }

        public struct DeviceHealthInfo
        {
            /// <summary>
            /// Definition id written for device health features.
            /// </summary>
            public const string Definition = "com.ixdalin.io.devicehealth:DeviceHealth:1.0.0";

            public struct Key
            {
                public const string State = "state";
                public const string LastPing = "lastPing";
                /// <summary>
                /// updateInterval also appears in SensorInfo; each group keeps its own copy of the
                /// value.
                /// </summary>
                public const string UpdateInterval = "updateInterval";
                public const string ActiveSensors = "activeSensors";
                public const string AvailableSensors = "availableSensors";
            }
        }

        /// <summary>
        /// Keys of one sensor entry, the kind of object reached under activeSensors/{SensorID} in
        /// the DittoInfo paths.
        /// </summary>
        public struct SensorInfo
        {
            public struct Key
            {
                public const string Value = "value";
                public const string Rating = "rating";
                public const string Unit = "unit";
                public const string UpdateInterval = "updateInterval";
                public const string Category = "category";
            }
        }

    }
}
