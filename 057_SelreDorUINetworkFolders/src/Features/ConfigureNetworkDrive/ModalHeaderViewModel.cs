/*
 * Derives the modal header's title, icon and CSS classes from a connection result and an optional
 * drive id. The constructor picks one of three branches. A missing result, or an invalid-path or
 * invalid-credentials error, gives a neutral header. A successful connection gives success
 * styling. Any other outcome gives error styling with a title matched to the error.
 */
using SelreDor.UI.Components;
using System;
namespace SelreDor.UI.NetworkFolders.Features.ConfigureNetworkDrive
{
    internal sealed record ModalHeaderViewModel
    {
        public string Title { get; private set; } = string.Empty;
        public string Icon { get; private set; }
        public string Class { get; private set; }
        public string TopBarClass { get; private set; }

        public ModalHeaderViewModel(NetworkConnectionResult result, Guid? networkDriveId)
        {
            // In the neutral case, Icon and both classes are null. A null networkDriveId selects
            // the create title; any id selects the edit title.
            if (result is null || ConnectionError.INVALID_PATH.Equals(result?.Error) || ConnectionError.INVALID_CREDENTIALS.Equals(result?.Error))
            {
                Icon = null;
                Title = networkDriveId is null ? Resources.NetworkFoldersResource.MODAL_CONFIGURATION_TITLE_CREATE : Resources.NetworkFoldersResource.MODAL_CONFIGURATION_TITLE_EDIT;
                TopBarClass = null;
                Class = null;
            }
            else if (result?.Connected == true)
            {
                Icon = SelreDor.UI.Components.Icon.SUCCESS;
                Title = Resources.NetworkFoldersResource.MODAL_CONFIGURATION_TITLE_SUCCESS;
                TopBarClass = Style.SUCCESS_DARK;
                Class = Style.SUCCESS;
            }
            else
            {
                Icon = ConnectionError.INVALID_CREDENTIALS.Equals(result?.Error) ? SelreDor.UI.Components.Icon.WARNING : SelreDor.UI.Components.Icon.ERROR;
                TopBarClass = ConnectionError.INVALID_CREDENTIALS.Equals(result?.Error) ? Style.WARNING_DARK : Style.ERROR_DARK;
                Class = ConnectionError.INVALID_CREDENTIALS.Equals(result?.Error) ? Style.WARNING : Style.ERROR;
                // If the error matches none of the listed values, the title is empty. For example,
                // a result with Connected false and Error ACCESS_DENIED gets the ERROR icon,
                // ERROR_DARK top bar, ERROR class and the access-denied title.
                Title =
                    ConnectionError.UNKNOWN.Equals(result?.Error) ? Resources.NetworkFoldersResource.MODAL_CONFIGURATION_ERROR_UNKNOWN_TITLE :
                    ConnectionError.ACCESS_DENIED.Equals(result?.Error) ? Resources.NetworkFoldersResource.MODAL_CONFIGURATION_ERROR_ACCESS_DENIED_TITLE :
                    ConnectionError.MULTIPLE_CONNECTIONS.Equals(result?.Error) ? Resources.NetworkFoldersResource.MODAL_CONFIGURATION_ERROR_MULTIPLE_CONNECTIONS_TITLE :
                    ConnectionError.INVALID_CREDENTIALS.Equals(result?.Error) ? Resources.NetworkFoldersResource.MODAL_CONFIGURATION_ERROR_CREDENTIALS :
                    String.Empty;
            }
        }
    }
}
