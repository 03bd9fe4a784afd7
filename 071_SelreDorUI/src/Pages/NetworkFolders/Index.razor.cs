/*
 * Routable NetworkDrives page, limited to the administrator-role policy, that renders the network
 * folders Container and, unlike DipDetails, sets AllowNavigationWithoutOperationMode to true.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using SelreDor.UI.Shared;
using NetworkFoldersContainer = SelreDor.UI.NetworkFolders.Container;

namespace SelreDor.UI.Pages.NetworkFolders
{
    [Route("NetworkDrives")]
    [Authorize(Policy = "RequireAdministratorRole")]
    public class Index : BaseIndex
    {
        protected override bool AllowNavigationWithoutOperationMode => true;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<NetworkFoldersContainer>(0);
            builder.CloseComponent();
        }
    }
}
