/*
 * Nested structs that act only as namespaces for string constants. They hold the dictionary keys
 * used when mapping connection and provision content, and the two accepted "connected" values. The
 * provisioning actor builds its key arrays and its {key} placeholders from these constants.
 */
using System.Linq;
using Ixdalin.Foundation;

// ReSharper disable once CheckNamespace
namespace Ixdalin.BelraRo.Akka
{
    internal struct ProvisioningInfo
    {
        public struct Connection
        {
            public struct Key
            {
                public const string Connected = "connected";

                public const string Timestamp = "timestamp";

                public const string Cause = "cause";
            }

            public struct ConnectedValue
            {
                public const string Connected = "True";

                public const string Disconnected = "False";

                /// <summary>
                /// Builds a new two-element array on every call, so callers may change it without
                /// affecting the constants.
                /// </summary>
                public static string[] ConnectionValues()
                {
                    return new[]
                    {
                        Connected,
                        Disconnected
                    };
                }

                /// <summary>
                /// Contains uses the default string comparison, which is case-sensitive: only
                /// "True" and "False" pass, while "true" and null are rejected.
                /// </summary>
                public static bool IsValid(string value)
                {
                    return ConnectionValues().Contains(value);
                }
            }
        }

        public struct Provision
        {
            public struct Key
            {
                public const string DeviceId = "deviceId";

                public const string PolicyId = "policyId";

                public const string TenantId = "tenantId";
            }
        }

    }
}
