/*
 * Tracks whether the cloud connector is registered, unregistered or down, using updates pushed
 * over a SignalR hub connection, and holds the alert banner state for rendering. On each parameter
 * set it tries the one-time setup until the hub is connected. Setup attaches the status handler
 * and asks the provider for the provision status. Once setup has run, a null or disconnected hub
 * re-arms it, so setup runs again on a later parameter set. Each status update clears loading and
 * sets the registered and down flags before a re-render. The public alert methods fill or clear
 * the banner fields and queue a re-render.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using SelreDor.UI.Components;
using SelreDor.UI.Components.Alerts;
using SelreDor.UI.Components.Loadings;
using SelreDor.UI.Domain;
using SelreDor.UI.Domain.Contract;
using SelreDor.UI.Domain.DTOs;
using SelreDor.UI.Domain.Enumerations;
using SelreDor.UI.Resources;
using SelreDor.UI.SignalR;

namespace SelreDor.UI.Pages.CloudConnector.Components;
public partial class Bundler : ComponentBase, IBundler
{
    /// <summary>
    /// _isRegistered and _cloudConnectorDown are only ever set together, through the three Show
    /// methods, so at most one of them is true.
    /// </summary>
    private bool _isRegistered;
    private bool _cloudConnectorDown;
    private bool _showAlert;
    private Icon? _alertIcon = Icon.WARNING;
    private string? _alertMessage;
    private Style? _alertStyle;

    [Parameter, EditorRequired] public HubConnection CloudConnectorHubConnection { get; set; } = null!;
    [Inject] private ICloudProvider CloudConnectorService { get; set; } = null!;

    private bool _onFirstParameter = true;
    private bool _isLoading = true;

    protected override void OnParametersSet()
    {
        base.OnParametersSet();

        // After setup, this call only checks the connection. If the hub is lost, the flag goes
        // back to true, and setup is retried on the next parameter set rather than in this one.
        if (_onFirstParameter == false)
        {
            _onFirstParameter = HubsConnectionLost();
            return;
        }

        // The flag stays true while the hub is not connected, so each later parameter set tries
        // the setup again.
        _onFirstParameter = !TryInitialSetupHubs();
    }

    private bool HubsConnectionLost() =>
        CloudConnectorHubConnection == null ||
        CloudConnectorHubConnection.State.Equals(HubConnectionState.Disconnected);

    private bool TryInitialSetupHubs()
    {
        if (CloudConnectorHubConnection != null && CloudConnectorHubConnection.State.Equals(HubConnectionState.Connected))
        {
            // HubConnection.On adds handlers rather than replacing them. Removing first keeps a
            // repeated setup from running the handler twice per message.
            CloudConnectorHubConnection.Remove("OnCloudConnectorRegistrationStatusUpdated");
            CloudConnectorHubConnection.On<CloudRegistrationDetails>("OnCloudConnectorRegistrationStatusUpdated", (result) => HandleCloudConnectorRegistrationStatusUpdated(result));
            // The handler is attached before the status is requested, so an update pushed in reply
            // is not missed.
            CloudConnectorService.GetProvisionStatus();
            return true;
        }
        return false;
    }

    internal async Task HandleCloudConnectorRegistrationStatusUpdated(CloudRegistrationDetails result)
    {
        // Hub callbacks arrive off the renderer's context. InvokeAsync moves the state changes and
        // StateHasChanged onto it.
        await InvokeAsync(() =>
        {
            // Loading ends for any status. A status that matches no branch leaves both flags as
            // they were.
            _isLoading = false;

            if(result.Status == RegistrationStatus.REGISTERED)
            {
                ShowCloudConnectorRegistered();
            }
            else if (result.Status == RegistrationStatus.NOT_REGISTERED)
            {
                ShowCloudConnectorUnregistered();
            }
            else if(CloudConnectorDown(result.Status))
            {
                ShowCloudConnectorDown();
            }
            StateHasChanged();
        });
    }
    /// <summary>
    /// UNKNOWN counts as down, the same as CLOUD_CONNECTOR_DOWN.
    /// </summary>
    private static bool CloudConnectorDown(RegistrationStatus status) => status == RegistrationStatus.CLOUD_CONNECTOR_DOWN || status == RegistrationStatus.UNKNOWN;

    private void ShowCloudConnectorDown()
    {
        _isRegistered = false;
        _cloudConnectorDown = true;
    }

    private void ShowCloudConnectorRegistered()
    {
        _isRegistered = true;
        _cloudConnectorDown = false;
    }

    private void ShowCloudConnectorUnregistered()
    {
        _isRegistered = false;
        _cloudConnectorDown = false;
    }

    public void ShowAlert(string message, Icon icon, Style style)
    {
        _alertMessage = message;
        _alertIcon = icon;
        _alertStyle = style;
        _showAlert = true;
        // InvokeAsync lets callers on any thread trigger the re-render. It is not awaited, so this
        // returns before the render happens.
        InvokeAsync(StateHasChanged);
    }

    public void HideAlert()
    {
        _alertMessage = null;
        _alertIcon = null;
        _alertStyle = null;
        _showAlert = false;
        InvokeAsync(StateHasChanged);
    }
}
