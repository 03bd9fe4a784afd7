/*
 * Shows an "initializing" loading badge while it asks the operation-mode service for the current
 * mode, then leaves the page once that mode comes back over the software SignalR hub.
 * RegisterHubsURL supplies the hub address under Hubs.SOFTWARE. RegisterListeners attaches a
 * handler to the connection kept under that same key in the inherited _hubConnections, so both
 * methods must use the same key. The request goes out from OnAfterRender, and the answer arrives
 * asynchronously in HandleOperationModeCollected, which decides where to navigate.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.SignalR.Client;
using SelreDor.UI.Akka.Features.OperationMode.Services.Contract;
using SelreDor.UI.Shared;
using SelreDor.UI.SignalR;

namespace SelreDor.UI.Pages;

public class Container : BaseContainer
{
    [Inject]
    NavigationManager NavigationManager { get; set; } = null!;

    [Inject]
    IOperationModeService OperationModeService { get; set; } = null!;

    protected override IDictionary<Hubs, string> RegisterHubsURL()
    {
        var hubsURL = new Dictionary<Hubs, string>
        {
            {Hubs.SOFTWARE, NavigationManager.BaseUri.TrimEnd('/') + Hubs.SOFTWARE.URL}
        };

        return hubsURL;
    }

    protected override void OnAfterRender(bool firstRender)
    {
        base.OnAfterRender(firstRender);
        // This runs after every render, not only the first, so each render sends another mode
        // request.
        OperationModeService.RequestOperationMode();
    }

    protected override void RegisterListeners()
    {
        _hubConnections[Hubs.SOFTWARE].On<Akka.Contracts.OperationModeStatus>(
            "OnOperationModeCollectedNotification", HandleOperationModeCollected);
    }

    private void HandleOperationModeCollected(Akka.Contracts.OperationModeStatus operationModeStatus)
    {
        // NONE leads to mode selection, UNDEFINED leaves this loading view in place, and any other
        // mode goes to DipDetails.
        if (Akka.Contracts.OperationModeStatus.NONE == operationModeStatus)
            NavigationManager.NavigateTo("OperationMode");
        else if (Akka.Contracts.OperationModeStatus.UNDEFINED != operationModeStatus)
            NavigationManager.NavigateTo("DipDetails");
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        string loadingIcon = global::SelreDor.UI.Components.Icon.LOADING;

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "text-center col-12 pt-5");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "badge text-center border-5");
        builder.AddAttribute(4, "style", "background: #2cc8c8");
        builder.OpenComponent<global::SelreDor.UI.Components.Icons.Icon>(5);
        builder.AddComponentParameter(6, "IconName", loadingIcon);
        builder.AddComponentParameter(7, "Class", "text-white");
        builder.CloseComponent();
        builder.AddMarkupContent(8, "\r\n        ");
        builder.OpenElement(9, "span");
        builder.AddAttribute(10, "class", "d-block text-white text-uppercase");
        builder.AddContent(11, global::SelreDor.UI.Resources.StartupLoadingResource.INITIALIZING);
        builder.AddContent(12, ".");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }
}
