/*
 * Lists four connection states; UNKNOWN comes first, so it is the default value 0.
 */
namespace SelreDor.UI.Domain.Enumerations
{
    public enum CloudConnectionStatus
    {
        UNKNOWN,
        CLOUD_CONNECTOR_DOWN,
        OFFLINE,
        ONLINE
    }
}
