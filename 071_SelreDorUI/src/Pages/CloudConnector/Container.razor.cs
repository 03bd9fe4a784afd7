/*
 * Renders only the Bundler and passes it the hub connection stored under the cloud connector key
 * in _hubConnections.
 */
using Microsoft.AspNetCore.Components.Rendering;
using SelreDor.UI.Pages.CloudConnector.Components;
using SelreDor.UI.SignalR;

namespace SelreDor.UI.Pages.CloudConnector;

public partial class Container
{
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<Bundler>(0);
        __builder.AddComponentParameter(1, "CloudConnectorHubConnection", _hubConnections[Hubs.CLOUD_CONNECTOR]);
        __builder.CloseComponent();
    }
}
