/*
 * Set of outcomes for unregistering a device, each with a numeric value, name, description and
 * Success flag. GetUnregisterStatus maps a response status code and body onto one of them.
 */
using Ixdalin.Foundation;

namespace Ixdalin.CloudConnector.Akka.Features.Register;

public class UnregisterStatus : EnumerationWithDescription
{
    public UnregisterStatus()
    {
    }

    private UnregisterStatus(int value, string name, bool success, string description) : base(value, name,
        description)
    {
        Success = success.ThrowIfNull(nameof(success));
    }

    public bool Success { get; }

    public static readonly UnregisterStatus UNKNOWN = new UnregisterStatus(0, nameof(UNKNOWN), false,
        "Unregister process return a not recognized status");

    public static readonly UnregisterStatus CLOUD_CONNECTOR_DOWN =
        new UnregisterStatus(1, nameof(CLOUD_CONNECTOR_DOWN), false, "Cloud Connector is not available");

    public static readonly UnregisterStatus SUCCESS =
        new UnregisterStatus(2, nameof(SUCCESS), true, "Device unregistered successfully");

    /// <summary>
    /// The values 30009 and 30018 also serve as the text GetUnregisterStatus searches for in error
    /// bodies.
    /// </summary>
    public static readonly UnregisterStatus ERROR_DELETING_PROVISIONING_CONFIGURATION =
        new UnregisterStatus(30009, nameof(ERROR_DELETING_PROVISIONING_CONFIGURATION), false,
            "Error deleting provisioning configuration");

    public static readonly UnregisterStatus ERROR_DELETING_DEVICE_CERTIFICATE =
        new UnregisterStatus(30018, nameof(ERROR_DELETING_DEVICE_CERTIFICATE), false,
            "Error deleting device certificate");

    /// <summary>
    /// Only code 500 is inspected, and content must then be non-null. The body is searched,
    /// ignoring case, for the provisioning value's text first and then the certificate one. For
    /// example, 500 with a body containing 30018 yields ERROR_DELETING_DEVICE_CERTIFICATE, while a
    /// body containing both values yields the provisioning error.
    /// </summary>
    public static UnregisterStatus GetUnregisterStatus(int code, string content)
    {
        switch (code)
        {
            case 500:
                if (content.Contains(ERROR_DELETING_PROVISIONING_CONFIGURATION.Value.ToString(),
                    StringComparison.OrdinalIgnoreCase))
                    return ERROR_DELETING_PROVISIONING_CONFIGURATION;
                if (content.Contains(ERROR_DELETING_DEVICE_CERTIFICATE.Value.ToString(), StringComparison.OrdinalIgnoreCase))
                    return ERROR_DELETING_DEVICE_CERTIFICATE;
                return UNKNOWN;
            default:
                // Any other code, including a success code such as 200, maps to UNKNOWN, so this
                // method never returns SUCCESS.
                return UNKNOWN;
        }
    }
}
