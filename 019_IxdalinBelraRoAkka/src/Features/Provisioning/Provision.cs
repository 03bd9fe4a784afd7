/*
 * Constant keys and limits for provisioning, nested in structs only for grouping, so they read as
 * Provision.Connection.Key.Connected, Provision.Delay.MinimumInSeconds and the like.
 */
namespace Ixdalin.BelraRo.Akka.Features.Provisioning;

public struct Provision
{
    public struct Connection
    {
        public struct Key {
            public const string Connected = "connected";
            public const string Timestamp = "timestamp";
            public const string Cause = "cause";
        }
    }

    public struct Delay
    {
        public const int MinimumInSeconds = 15;
        public const int MaximumInSeconds = 46;
    }

    public struct Response
    {
        public struct Key {
            public const string DeviceId = "deviceId";
            public const string PolicyId = "policyId";
            public const string TenantId = "tenantId";
        }
    }
}
