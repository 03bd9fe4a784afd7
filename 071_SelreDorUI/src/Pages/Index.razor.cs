/*
 * Root page, limited to the administrator policy, that shows the loading container and redirects
 * once the base page supplies the operation mode.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using SelreDor.UI.Akka.Contracts;
using SelreDor.UI.Shared;

namespace SelreDor.UI.Pages;

[Authorize(Policy = "RequireAdministratorRole")]
[Route("/")]
public class Index : BaseIndex
{
    protected override void OnPageLoad_RedirectBasedOnOperationMode(OperationModeStatus operationMode)
    {
        // This uses the same mapping as the container's hub handler: NONE goes to mode selection,
        // UNDEFINED stays here, and any other mode goes to DipDetails.
        if (operationMode == OperationModeStatus.NONE)
            NavigationManager.NavigateTo("OperationMode");
        else if (operationMode != OperationModeStatus.UNDEFINED)
            NavigationManager.NavigateTo("DipDetails");
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<Container>(0);
        builder.CloseComponent();
    }
}
