/*
 * Holds two resource keys, set in the constructor, for use as T in Localizer<T>.
 */
namespace SelreDor.UI.Resources;

public class CloudConnectorContainerResource
{
    public readonly string REMOTE_PORTAL;
    public readonly string CLOUD_CONNECTOR_DOWN;

    public CloudConnectorContainerResource()
    {
        REMOTE_PORTAL = "Lbl_RemotePortal";
        CLOUD_CONNECTOR_DOWN = "Lbl_CloudConnectorDown";
    }
}
