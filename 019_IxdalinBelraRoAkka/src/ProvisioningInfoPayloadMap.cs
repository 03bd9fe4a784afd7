/*
 * Maps caller key names to payload property names; recognised names map to themselves, so each
 * switch works as an allow-list.
 */
namespace Ixdalin.BelraRo.Akka;

internal static class ProvisioningInfoPayloadMap
{
    public static string? ToConnectionPayloadValue(string connectionInfoValue)
    {
        switch (connectionInfoValue)
        {
            case "connected":
                return "connected";
            case "timestamp":
                return "timestamp";
            case "cause":
                return "cause";
        }

        // Any unrecognised name, null included, yields null, which the provisioning map later
        // skips instead of looking it up.
        return default!;
    }

    public static string? ToProvisioningPayloadValue(string provisioningInfoValue)
    {
        switch (provisioningInfoValue)
        {
            case "deviceId":
                return "deviceId";
            case "policyId":
                return "policyId";
            case "tenantId":
                return "tenantId";
        }

        return default!;
    }
}
