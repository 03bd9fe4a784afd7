/*
 * Holds the resource keys for a connected cloud device's labels, set once in the constructor and
 * read through Localizer<CloudConnectedResource>.Keys.
 */
namespace SelreDor.UI.Resources;

public class CloudConnectedResource
{
    public readonly string UNREGISTER;
    public readonly string GO_TO_REMOTE_PORTAL;
    public readonly string REMOTE_ID;
    public readonly string SERIAL_NUMBER;
    public readonly string ONLINE;
    public readonly string OFFLINE;
    public readonly string RESET_DESCRIPTION;
    public readonly string ERROR_UNKNOWN;

    public CloudConnectedResource()
    {
        UNREGISTER = "Lbl_Unregister";
        GO_TO_REMOTE_PORTAL = "Lbl_GoToRemotePortal";
        REMOTE_ID = "Lbl_RemoteId";
        // Lbl_SerialNumber also appears in SummaryResource, where it is resolved separately
        // through that class's own localizer.
        SERIAL_NUMBER = "Lbl_SerialNumber";
        ONLINE = "Lbl_Online";
        OFFLINE = "Lbl_Offline";
        RESET_DESCRIPTION = "Lbl_ResetDescription";
        ERROR_UNKNOWN = "Lbl_ErrorUnknown";
    }
}
