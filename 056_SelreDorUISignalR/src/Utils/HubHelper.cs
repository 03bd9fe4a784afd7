/*
 * Broadcasts software, installer, download, drive and operation-mode events to all SoftwareHub
 * clients through the injected hub context. Each public method follows one pattern: it logs its
 * own name with the client count from ConnectedClients, then sends the matching SoftwareHub
 * constant with the payload as its single argument. The helper holds no state beyond the context,
 * so its methods do not depend on being called in any order.
 */
using Microsoft.AspNetCore.SignalR;
using Serilog;
using static SelreDor.UI.SignalR.Utils.SoftwareHub;

namespace SelreDor.UI.SignalR.Utils;

public class HubHelper
{
    /// <summary>
    /// Supplied through the constructor; IHubContext lets code outside a hub method send to that
    /// hub's clients.
    /// </summary>
    private readonly IHubContext<SoftwareHub> hubContext;

    public HubHelper(IHubContext<SoftwareHub> hubContext)
    {
        this.hubContext = hubContext;
    }
    public virtual async Task NotifySoftwarePackagesAsync<T>(T packages)
    {
        LogInformation(nameof(NotifySoftwarePackagesAsync));

        await hubContext.Clients.All.SendAsync(
            OnSoftwarePackagesNotifiedMethod,
            packages);
    }

    public virtual async Task NotifySoftwarePackagesErrorAsync<T>(T error)
    {
        LogInformation(nameof(NotifySoftwarePackagesErrorAsync));

        await hubContext.Clients.All.SendAsync(
            OnSoftwarePackagesErrorNotifiedMethod,
            error);
    }

    public virtual async Task NotifyInstallationUpdatedAsync<T>(T package)
    {
        LogInformation(nameof(NotifyInstallationUpdatedAsync));

        await hubContext.Clients.All.SendAsync(
            OnSofwareInstallationUpdatedNotifiedMethod,
            package);
    }

    public virtual async Task NotifyAvailableInstallerAsync<T>(T package)
    {
        LogInformation(nameof(NotifyAvailableInstallerAsync));

        await hubContext.Clients.All.SendAsync(
            OnAvailablePackageVersionNotifiedMethod,
            package);
    }
    /// <summary>
    /// Sends OnUnavailablePackageNotified, a different name from the available-installer method
    /// above, so clients tell the two events apart by handler name.
    /// </summary>
    public virtual async Task NotifyUnavailableInstallerAsync<T>(T package)
    {
        LogInformation(nameof(NotifyUnavailableInstallerAsync));

        await hubContext.Clients.All.SendAsync(
            OnUnavailablePackageNotifiedMethod,
            package);
    }
    public virtual async Task NotifyDownloadFailed<T>(T status)
    {
        LogInformation(nameof(NotifyDownloadFailed));

        await hubContext.Clients.All.SendAsync(
            OnDownloadFailedMethod,
            status);
    }
    /// <summary>
    /// The sequence goes out as one argument, which the JSON hub protocol writes as an array; an
    /// empty sequence still sends a message.
    /// </summary>
    public virtual async Task NotifyDrivesFound<T>(IEnumerable<T> drivesFound)
    {
        LogInformation(nameof(NotifyDrivesFound));

        await hubContext.Clients.All.SendAsync(
            OnDrivesFoundNotificationMethod,
            drivesFound);
    }
    public virtual async Task NotifyDrivesLostAsync<T>(IEnumerable<T> drivesLost)
    {
        LogInformation(nameof(NotifyDrivesLostAsync));

        await hubContext.Clients.All.SendAsync(
            OnDrivesLostNotificationMethod,
            drivesLost);
    }

    /// <summary>
    /// Sends only the method name, so the client handler is invoked with no parameters.
    /// </summary>
    public virtual async Task NotifyDrivesScanned()
    {
        LogInformation(nameof(NotifyDrivesScanned));

        await hubContext.Clients.All.SendAsync(OnDrivesScannedNotification);
    }

    public virtual async Task NotifyAvailableOperationModeAsync<T>(T operationMode)
    {
        LogInformation(nameof(NotifyAvailableOperationModeAsync));

        await hubContext.Clients.All.SendAsync(
            OnAvailableOperationModeNotifiedMethod,
            operationMode);
    }
    /// <summary>
    /// Nothing here limits how often this runs: each call writes one log line and sends one message
    /// to every client.
    /// </summary>
    public virtual async Task NotifyDownloadProgress<T>(T downloadProgress)
    {
        LogInformation(nameof(NotifyDownloadProgress));

        await hubContext.Clients.All.SendAsync(
            OnDownloadProgressNotificationMethod,
            downloadProgress);
    }
    public virtual async Task NotifyOperationMode<T>(T operationMode)
    {
        LogInformation(nameof(NotifyOperationMode));

        await hubContext.Clients.All.SendAsync(
            OnOperationModeCollectedNotificationMethod,
            operationMode);
    }

    public virtual async Task NotifyOperationModeLostAsync<T>(T operationMode)
    {
        LogInformation(nameof(NotifyOperationModeLostAsync));

        await hubContext.Clients.All.SendAsync(
            OnUnavailableOperationModeNotificationMethod,
            operationMode);
    }

    /// <summary>
    /// The log line is written before the send, so it appears even if the send then fails; the
    /// count comes from ConnectedClients.SoftwareHub_ConnectedIds, not from the hub context.
    /// </summary>
    private void LogInformation(string method)
    {
        Log.Information(
            $"SignalR is going to send {method} to {ConnectedClients.SoftwareHub_ConnectedIds.Count} clients.");
    }
}
