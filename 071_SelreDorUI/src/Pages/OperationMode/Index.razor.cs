/*
 * Guard for the mode-selection route: the page stays only when no operation mode is set yet.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using SelreDor.UI.Akka.Contracts;
using SelreDor.UI.Shared;

namespace SelreDor.UI.Pages.OperationMode;

[Authorize(Policy = "RequireAdministratorRole")]
[Route("/OperationMode")]
public class Index : BaseIndex
{
    protected override void OnPageLoad_RedirectBasedOnOperationMode(OperationModeStatus operationMode)
    {
        // UNDEFINED sends the user back to the root page and any set mode sends them to
        // DipDetails, and both redirects force a full page load.
        if (operationMode == OperationModeStatus.UNDEFINED)
            NavigationManager.NavigateTo("", true);
        else if (operationMode != OperationModeStatus.NONE)
            NavigationManager.NavigateTo("DipDetails", true);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<Container>(0);
        builder.CloseComponent();
    }
}
