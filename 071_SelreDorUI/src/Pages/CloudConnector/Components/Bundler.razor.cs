/*
 * Renders the Bundler from its flags. When the connector is down, it renders only an error badge,
 * and the alert banner and the child views are left out. Otherwise it renders a top banner, which
 * holds the alert while _showAlert is set. It then renders a cascading value carrying this
 * Bundler, around a header and one body view. The body is a loading placeholder, the connect view
 * or the connected view. Sequence numbers are unique across all branches, so the renderer can tell
 * the branches apart when the state switches.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using SelreDor.UI.Components;
using SelreDor.UI.Components.Alerts;
using SelreDor.UI.Components.Loadings;
using SelreDor.UI.Domain;
using SelreDor.UI.Domain.DTOs;
using SelreDor.UI.Domain.Enumerations;
using SelreDor.UI.Resources;
using SelreDor.UI.SignalR;
namespace SelreDor.UI.Pages.CloudConnector.Components;
public partial class Bundler
{
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        // This branch takes precedence over everything else. ShowAlert calls have no visible
        // effect while the connector is down, though their fields are kept for when the state
        // changes.
        if (_cloudConnectorDown)
        {
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "text-center col-12 pt-5");
            __builder.AddAttribute(2, "id", "cloud-connector-down");
            __builder.OpenElement(3, "div");
            // The style and icon values are cast to string to form the class list and the icon
            // name.
            __builder.AddAttribute(4, "class", "badge text-center " + (string)Style.ERROR_DARK + " border-5");
            __builder.OpenComponent<SelreDor.UI.Components.Icons.Icon>(5);
            __builder.AddComponentParameter(6, "IconName", (string)Icon.ERROR);
            __builder.AddComponentParameter(7, "Class", "text-white");
            __builder.CloseComponent();
            __builder.AddMarkupContent(8, "\r\n            ");
            __builder.OpenElement(9, "span");
            __builder.AddAttribute(10, "class", "d-block text-white text-uppercase");
            __builder.AddContent(11, RemotePortalResource.CLOUD_CONNECTOR_DOWN);
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
        }
        else
        {
            // The top-banner div is emitted even with no alert, so the page structure stays the
            // same whether or not a message is shown.
            __builder.OpenElement(12, "div");
            __builder.AddAttribute(13, "class", "top-banner");

            if (_showAlert == true)
            {
                __builder.OpenComponent<Alert>(14);
                __builder.AddComponentParameter(15, "Id", "bundler-banner");
                __builder.AddComponentParameter(16, "Message", _alertMessage);
                // _alertIcon is null after HideAlert, but this line only runs when _showAlert is
                // true. ShowAlert sets the icon and the flag together.
                __builder.AddComponentParameter(17, "Icon", (string)_alertIcon!);
                __builder.AddComponentParameter(18, "Style", _alertStyle);
                __builder.AddComponentParameter(19, "Closable", false);
                __builder.CloseComponent();
            }

            __builder.CloseElement();
            // Descendants receive this Bundler instance and so can reach its public members.
            // IsFixed is true because the reference never changes, so the renderer does not track
            // the value for changes.
            __builder.OpenComponent<CascadingValue<Bundler>>(20);
            __builder.AddComponentParameter(21, "Value", this);
            __builder.AddComponentParameter(22, "IsFixed", true);
            __builder.AddComponentParameter(23, "ChildContent", (RenderFragment)((RenderTreeBuilder __builder2) =>
            {
                __builder2.OpenElement(24, "div");
                __builder2.AddAttribute(25, "class", "row py-4");
                __builder2.OpenElement(26, "div");
                __builder2.AddAttribute(27, "class", "col-12 col-xl-7");
                __builder2.AddMarkupContent(28, "<div class=\"ms-3 mb-2\"><img src=\"icons/Logo_Remote-Portal.svg\" class=\"mt-4\" width=\"60\"></div>\r\n                ");
                __builder2.OpenElement(29, "h1");
                __builder2.AddAttribute(30, "class", "h1--header-space");
                // During loading _isRegistered is still false, so the not-connected title shows
                // until the first status update arrives.
                __builder2.AddContent(31, _isRegistered ? RemotePortalResource.TITLE_CONNECTED : RemotePortalResource.TITLE_NOT_CONNECTED);
                __builder2.CloseElement();
                // Loading is checked first. Neither child view is created until a status update
                // has cleared _isLoading.
                if (_isLoading)
                {
                    __builder2.OpenElement(32, "div");
                    __builder2.AddAttribute(33, "style", "height:182px;");
                    __builder2.AddAttribute(34, "id", "bundler-loading");
                    __builder2.OpenComponent<PlaceholderLoading>(35);
                    __builder2.CloseComponent();
                    __builder2.CloseElement();
                }
                else if (!_isRegistered)
                {
                    // Both child views get the same hub connection that this component received.
                    __builder2.OpenComponent<CloudConnect>(36);
                    __builder2.AddComponentParameter(37, "CloudConnectorHubConnection", CloudConnectorHubConnection);
                    __builder2.CloseComponent();
                }
                else
                {
                    __builder2.OpenComponent<CloudConnected>(38);
                    __builder2.AddComponentParameter(39, "CloudConnectorHubConnection", CloudConnectorHubConnection);
                    __builder2.CloseComponent();
                }
                __builder2.CloseElement();
                __builder2.CloseElement();
            }));
            __builder.CloseComponent();
        }
    }
}
