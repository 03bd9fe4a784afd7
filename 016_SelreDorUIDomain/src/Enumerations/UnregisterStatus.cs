/*
 * Lists unregister outcomes; UNKNOWN is value 0, SUCCESS is 2, and two named deletion errors
 * follow.
 */
namespace SelreDor.UI.Domain.Enumerations
{
    public enum UnregisterStatus
    {
        UNKNOWN,
        CLOUD_CONNECTOR_DOWN,
        SUCCESS,
        ERROR_DELETING_PROVISIONING_CONFIGURATION,
        ERROR_DELETING_DEVICE_CERTIFICATE
    }
}
