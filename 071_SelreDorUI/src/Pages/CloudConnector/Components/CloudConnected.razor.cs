using System;
using System.Threading;
using Ixdalin.Foundation;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.SignalR.Client;
using SelreDor.UI.Components;
using SelreDor.UI.Components.Loadings;
using SelreDor.UI.Domain;
using SelreDor.UI.Domain.Contract;
using SelreDor.UI.Domain.DTOs;
using SelreDor.UI.Domain.Enumerations;
using static SelreDor.UI.Resources.RemotePortalResource;
using Style = SelreDor.UI.Components.Style;

namespace SelreDor.UI.Pages.CloudConnector.Components;

public partial class CloudConnected
{
    private bool _isConnected;
    private bool _isDisconnecting;
    private string _remoteId;
    private bool _connectionStatusObtained;
    private bool _onFirstParameter = true;
    private bool _remoteIdObtained = true;

    private const string REMOTE_PORTAL_LOGIN_URL = "https://remote-portal.example/login";

    /// <summary>
    /// Cloud Connector service to obtain the cloud connection and registration status.
    /// </summary>
    [Inject]
    private ICloudProvider CloudConnectorService { get; set; }

    /// <summary>
    /// ViewModel containing DIVAR IP AllInOne related data.
    /// </summary>
    [Inject]
    private SelreDor.UI.About.ViewModels.IDivarIPDetailsViewModel DivarIPViewModel { get; set; }

    /// <summary>
    /// Cascaded <see cref="IBundler"/> containing <see cref="Container"/> functions.
    /// </summary>
    [CascadingParameter] private IBundler Bundler { get; set; }

    /// <summary>
    /// Connection with the CloudConnectorHub hosted in Ixdalin.CloudConnector.SignalR project.
    /// </summary>
    [Parameter]
    [EditorRequired]
    public HubConnection CloudConnectorHubConnection { get; set; }

    /// <summary>
    /// The computed status message based on the cloud connection status.
    /// </summary>
    private string _statusMessage => _isConnected ? STATUS_ONLINE : STATUS_OFFLINE;

    /// <summary>
    /// The computed status color based on the cloud connection status.
    /// </summary>
    private string _statusColor => _isConnected ? Style.SUCCESS_DARK : Style.ERROR_DARK;

    /// <summary>
    /// Indicator of the readiness of the component.
    /// </summary>
    private bool _isLoading => !_connectionStatusObtained || !_remoteIdObtained;

    protected override void OnInitialized()
    {
        base.OnInitialized();
        _isConnected = false;
    }

    protected override void OnParametersSet()
    {
        base.OnParametersSet();

        // After the first successful setup, later parameter updates only check the hub. A null or
        // disconnected hub re-arms setup for the next update, so the handlers are registered again
        // after a reconnect.
        if (!_onFirstParameter)
        {
            _onFirstParameter = HubsConnectionLost();
            return;
        }

        // Setup succeeds only on a connected hub. Otherwise the flag stays true and setup is
        // retried on the next parameter update.
        _onFirstParameter = !TryInitialSetupHubCloudConnector();
    }

    private bool HubsConnectionLost()
        => CloudConnectorHubConnection is null
           || CloudConnectorHubConnection.State.Equals(HubConnectionState.Disconnected);

    private bool TryInitialSetupHubCloudConnector()
    {
        if (CloudConnectorHubConnection is not null)
        {
            if (CloudConnectorHubConnection.State.Equals(HubConnectionState.Connected))
            {
                // Setup the CloudConnectorAPI with the container's connection that was found to be connected and ready
                CloudConnectorHubConnection.Remove("OnCloudConnectorStatusUpdated");
                CloudConnectorHubConnection.Remove("OnUnregistrationProcessed");
                CloudConnectorHubConnection.Remove("OnRegistrationInfo");
                CloudConnectorHubConnection.Remove("OnRegistrationInfoError");
                // On adds a handler on every call, so the Remove calls above keep a repeated setup
                // from delivering each message more than once.
                CloudConnectorHubConnection.On<CloudConnectionDetails>(
                    "OnCloudConnectorStatusUpdated",
                    HandleCloudConnectorConnectionStatusUpdated);
                CloudConnectorHubConnection.On<UnregistrationResult>(
                    "OnUnregistrationProcessed",
                    HandleUnregistrationProcessed);
                CloudConnectorHubConnection.On<RegistrationDetails>(
                    "OnRegistrationInfo",
                    HandleRegistrationDetails);
                CloudConnectorHubConnection.On<RegistrationInfoErrorCode>(
                    "OnRegistrationInfoError",
                    HandleRegistrationDetailsError);

                // The ID is requested only after the handlers are attached, so a reply sent as
                // OnRegistrationInfo reaches HandleRegistrationDetails.
                CloudConnectorService.GetRemoteId();
                
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Handle clicking the Disconnect button.
    /// </summary>
    private void Disconnect()
    {
        // This stays true after a successful unregistration, which keeps the button disabled. Only
        // a failed result clears it.
        _isDisconnecting = true;
        Bundler.HideAlert();

        CloudConnectorService.UnregisterDIP();
        
        InvokeAsync(StateHasChanged);
    }

    internal void HandleCloudConnectorConnectionStatusUpdated(CloudConnectionDetails result)
    {
        _connectionStatusObtained = true;

        // Any status other than ONLINE is shown as offline.
        _isConnected = CloudConnectionStatus.ONLINE.Equals(result.Status);
        // Hub callbacks run outside the renderer's synchronization context, so rendering goes
        // through InvokeAsync.
        InvokeAsync(StateHasChanged);
    }

    internal void HandleRegistrationDetails(RegistrationDetails details)
    {
        _remoteId = details.RemoteID;
        // A blank ID is still stored and loading still ends. Another request is sent after a
        // one-second pause, and a later reply replaces the value.
        if (String.IsNullOrWhiteSpace(details.RemoteID))
        {
            // Clound connector might no ready yet to receive API calls. Wait until next call is possible
            Thread.Sleep( TimeSpan.FromSeconds( 1 ) );
            CloudConnectorService.GetRemoteId();
        }
        _remoteIdObtained = true;
        InvokeAsync(StateHasChanged);
    }

    internal void HandleRegistrationDetailsError(RegistrationInfoErrorCode e)
    {
        // Handle Registration Info request error
        Thread.Sleep( TimeSpan.FromSeconds( 1 ) );
        CloudConnectorService.GetRemoteId();
    }

    internal void HandleUnregistrationProcessed(UnregistrationResult result)
    {
        if (!result.Success)
        {
            _isDisconnecting = false;
            Bundler.ShowAlert(GetErrorCodeMessage(result.Status, result.Message), Icon.ERROR, Style.ERROR);
        }
        InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Get the corresponding error messages depending on the supplied status or keeping the original one if no match is found.
    /// </summary>
    /// <param name="status"> Unregistration status code.</param>
    /// <param name="originalMessage"> Original unregistration error message.</param>
    /// <returns>Registration error message in the specified language.</returns>
    private static string GetErrorCodeMessage(UnregisterStatus status, string originalMessage)
    {
        // Not-registered and unknown statuses get the generic localized message. Any other status
        // shows the server's message unchanged.
        return status switch
        {
            UnregisterStatus.CLOUD_CONNECTOR_DOWN         => ERROR_UNKNOWN,
            UnregisterStatus.UNKNOWN                      => ERROR_UNKNOWN,
            _                                       => originalMessage
        };
    }
}
