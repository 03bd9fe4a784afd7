/*
 * Holds the string constants used to build and read Ditto Protocol messages: the envelope keys
 * (topic, headers, path, value), a header name, feature field names, and the paths of thing
 * messages and feature properties. The nested structs only group constants, so Key.Path and
 * Value.Path are unrelated despite the shared name. Paths containing {ProviderID} or {SensorID}
 * are templates whose braces stay literal text until a caller replaces them.
 */
namespace Ixdalin.Ditto.Akka
{
    internal struct Ditto
    {
        public struct Key
        {
            public const string Topic = "topic";
            public const string Headers = "headers";
            public const string Path = "path";
            public const string Value = "value";

            public struct HeadersKey
            {
                /// <summary>
                /// Ditto header that states whether the sender expects a response to the command.
                /// </summary>
                public const string ResponseRequired = "response-required";
            }

            public struct Feature
            {
                public const string Definition = "definition";
                public const string Properties = "properties";
                public const string Status = "status";
            }
        }

        public struct Value
        {
            public struct Path
            {
                public struct Messages
                {
                    public const string Reboot = "/inbox/messages/reboot";
                }

                public struct Feature
                {
                    /// <summary>
                    /// DeviceHealth feature ids carry a provider suffix, giving one feature per
                    /// provider, whereas HardwareDrives, NetworkInterfaces and the others below use
                    /// a single fixed id.
                    /// </summary>
                    public struct DeviceHealth
                    {
                        public const string Root = "/features/DeviceHealth:{ProviderID}";
                        public const string State = "/features/DeviceHealth:{ProviderID}/properties/status/state";
                        public const string LastPing = "/features/DeviceHealth:{ProviderID}/properties/status/lastPing";
                        public const string ActiveSensors = "/features/DeviceHealth:{ProviderID}/properties/status/activeSensors";
                        /// <summary>
                        /// For example, with ProviderID "p1" and SensorID "cpu" replaced, this
                        /// reads
                        /// /features/DeviceHealth:p1/properties/status/activeSensors/cpu/value.
                        /// </summary>
                        public const string ActiveSensorValue = "/features/DeviceHealth:{ProviderID}/properties/status/activeSensors/{SensorID}/value";
                    }

                    public struct GatewayService
                    {
                        public const string Root = "/features/GatewayService:{ProviderID}";
                    }

                    public struct HardwareDrives
                    {
                        public const string Root = "/features/HardwareDrives";
                    }

                    public struct NetworkInterfaces
                    {
                        public const string Root = "/features/NetworkInterfaces";
                    }

                    public struct SoftwareLicenses
                    {
                        public const string Root = "/features/SoftwareLicenses";
                    }

                    public struct SoftwareUpdatable
                    {
                        public const string Root = "/features/SoftwareUpdatable";
                        /// <summary>
                        /// These three paths point at single status properties below the feature
                        /// root rather than at the whole feature.
                        /// </summary>
                        public const string InstalledDependencies = "/features/SoftwareUpdatable/properties/status/installedDependencies";
                        public const string LastOperation = "/features/SoftwareUpdatable/properties/status/lastOperation";
                        public const string LastFailedOperation = "/features/SoftwareUpdatable/properties/status/lastFailedOperation";

                        public struct Messages
                        {
                            /// <summary>
                            /// Inbox message path on the feature itself, unlike Reboot, which is
                            /// addressed to the thing's own inbox.
                            /// </summary>
                            public const string InstallMessage = "/features/SoftwareUpdatable/inbox/messages/install";
                        }
                    }

                    public struct TypePlate
                    {
                        public const string Root = "/features/TypePlate";
                    }
                }
            }
        }
    }
}
