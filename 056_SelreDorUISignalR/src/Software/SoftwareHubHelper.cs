/*
 * Pushes software package, drive and operation mode events to every SoftwareHub connection through
 * IHubContext, so services outside a hub call can notify clients. Each method logs its name and
 * the SoftwareHub connection count, then awaits Clients.All.SendAsync with one SoftwareHub
 * constant as the client handler name and its argument as the single payload. The C# method names
 * do not always echo the constant they send, so check the constant when wiring a client.
 */
using Microsoft.AspNetCore.SignalR;
using Serilog;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SelreDor.UI.SignalR.Software
{
    public class SoftwareHubHelper
    {
        private readonly IHubContext<SoftwareHub> _hubContext;

        public SoftwareHubHelper(IHubContext<SoftwareHub> hubContext)
        {
            _hubContext = hubContext;
        }

        /// <summary>
        /// Payload of any type T; SignalR serializes it with the configured protocol.
        /// </summary>
        public virtual async Task NotifySoftwarePackagesAsync<T>(T packages)
        {
            LogInformation(nameof(NotifySoftwarePackagesAsync));

            await _hubContext.Clients.All.SendAsync(SoftwareHub.OnSoftwarePackagesNotifiedMethod, packages);
        }

        public virtual async Task NotifySoftwarePackagesErrorAsync<T>(T error)
        {
            LogInformation(nameof(NotifySoftwarePackagesErrorAsync));

            await _hubContext.Clients.All.SendAsync(SoftwareHub.OnSoftwarePackagesErrorNotifiedMethod, error);
        }
        /// <summary>
        /// Sends under OnSofwareInstallationUpdatedNotified; clients must register that exact
        /// spelling.
        /// </summary>
        public virtual async Task NotifyInstallationUpdatedAsync<T>(T package)
        {
            LogInformation(nameof(NotifyInstallationUpdatedAsync));

            await _hubContext.Clients.All.SendAsync(SoftwareHub.OnSofwareInstallationUpdatedNotifiedMethod, package);
        }

        /// <summary>
        /// Reports an available package version; the client handler is
        /// OnAvailablePackageVersionNotified.
        /// </summary>
        public virtual async Task NotifyAvailableInstallerAsync<T>(T package)
        {
            LogInformation(nameof(NotifyAvailableInstallerAsync));

            await _hubContext.Clients.All.SendAsync(SoftwareHub.OnAvailablePackageVersionNotifiedMethod, package);
        }

        public virtual async Task NotifyUnavailableInstallerAsync<T>(T package)
        {
            LogInformation(nameof(NotifyUnavailableInstallerAsync));

            await _hubContext.Clients.All.SendAsync(SoftwareHub.OnUnavailablePackageNotifiedMethod, package);
        }        

        /// <summary>
        /// The whole sequence goes as one payload; an empty sequence is still broadcast.
        /// </summary>
        public virtual async Task NotifyDrivesFound<T>(IEnumerable<T> drivesFound)
        {
            LogInformation(nameof(NotifyDrivesFound));

            await _hubContext.Clients.All.SendAsync(SoftwareHub.OnDrivesFoundNotificationMethod, drivesFound);
        }

        public virtual async Task NotifyDrivesLostAsync<T>(IEnumerable<T> drivesLost)
        {
            LogInformation(nameof(NotifyDrivesLostAsync));

            await _hubContext.Clients.All.SendAsync(SoftwareHub.OnDrivesLostNotificationMethod, drivesLost);
        }

        public virtual async Task NotifyAvailableOperationModeAsync<T>(T operationMode)
        {
            LogInformation(nameof(NotifyAvailableOperationModeAsync));

            await _hubContext.Clients.All.SendAsync(SoftwareHub.OnAvailableOperationModeNotifiedMethod, operationMode);
        }

        /// <summary>
        /// Sends OnOperationModeCollectedNotification, distinct from the availability event in
        /// NotifyAvailableOperationModeAsync.
        /// </summary>
        public virtual async Task NotifyOperationModeAsync<T>(T operationMode)
        {
            LogInformation(nameof(NotifyOperationModeAsync));

            await _hubContext.Clients.All.SendAsync(SoftwareHub.OnOperationModeCollectedNotificationMethod, operationMode);
        }

        /// <summary>
        /// Pairs with the unavailable-mode constant, whose suffix is Notification, not Notified.
        /// </summary>
        public virtual async Task NotifyOperationModeLostAsync<T>(T operationMode)
        {
            LogInformation(nameof(NotifyOperationModeLostAsync));

            await _hubContext.Clients.All.SendAsync(SoftwareHub.OnUnavailableOperationModeNotificationMethod, operationMode);
        }

        /// <summary>
        /// Runs before each send, so failed sends are still logged; the count is connections, not
        /// users.
        /// </summary>
        private static void LogInformation(string method)
        {
            Log.Information("[SignalR] [{method}] Send to {clients} clients.", method, ConnectedClients.SoftwareHub_ConnectedIds.Count);
        }                
    }
}
