/*
 * Builds the configuration modal's header title, icon and style classes from a connection result
 * and whether an existing drive is being edited. The constructor checks the result in order:
 * neutral form, then success, then error. It returns as soon as one branch has set all four
 * properties.
 */
using SelreDor.UI.Components;
using SelreDor.UI.NetworkFolders.DTOs;
using SelreDor.UI.NetworkFolders.Pages;
using SelreDor.UI.Resources;

namespace SelreDor.UI.NetworkFolders.Features.ConfigureNetworkFolder;

internal sealed record ModalHeaderViewModel
{
    public string Title { get; private set; } = string.Empty;
    
    public string? Icon { get; private set; }
    
    public string? Class { get; private set; }
    
    public string? TopBarClass { get; private set; }
    
    public ModalHeaderViewModel(NetworkConnectionResult result, Guid? networkDriveId)
    {
        // A missing result, an invalid path or invalid credentials keeps the plain form header
        // with no icon or colour. A null drive id selects the create title; otherwise the edit
        // title is used.
        if (result is null || ConnectionError.INVALID_PATH.Equals(result?.Error) || ConnectionError.INVALID_CREDENTIALS.Equals(result?.Error))
        {
            Icon = null;
            Title = networkDriveId is null ? NetworkFoldersResource.MODAL_CONFIGURATION_TITLE_CREATE : NetworkFoldersResource.MODAL_CONFIGURATION_TITLE_EDIT;
            TopBarClass = null;
            Class = null;
            return;
        }
        
        // A successful connection gets the success icon, title and both success style classes.
        if (result?.Connected == true)
        {
            Icon = Components.Icon.SUCCESS;
            Title = NetworkFoldersResource.MODAL_CONFIGURATION_TITLE_SUCCESS;
            TopBarClass = Style.SUCCESS_DARK;
            Class = Style.SUCCESS;
            
            return;
        }

        Icon = ConnectionError.INVALID_CREDENTIALS.Equals(result?.Error) ? Components.Icon.WARNING : Components.Icon.ERROR;
        TopBarClass = ConnectionError.INVALID_CREDENTIALS.Equals(result?.Error) ? Style.WARNING_DARK : Style.ERROR_DARK;
        Class = ConnectionError.INVALID_CREDENTIALS.Equals(result?.Error) ? Style.WARNING : Style.ERROR;
        
        // The title is chosen per error category, and any error not listed here gets an empty
        // title.
        Title = ConnectionError.UNKNOWN.Equals(result?.Error) ? NetworkFoldersResource.MODAL_CONFIGURATION_ERROR_UNKNOWN_TITLE :
                ConnectionError.ACCESS_DENIED.Equals(result?.Error) ? NetworkFoldersResource.MODAL_CONFIGURATION_ERROR_ACCESS_DENIED_TITLE :
                ConnectionError.MULTIPLE_CONNECTIONS.Equals(result?.Error) ? NetworkFoldersResource.MODAL_CONFIGURATION_ERROR_MULTIPLE_CONNECTIONS_TITLE :
                ConnectionError.INVALID_CREDENTIALS.Equals(result?.Error) ? NetworkFoldersResource.MODAL_CONFIGURATION_ERROR_CREDENTIALS : string.Empty;
    }
}
