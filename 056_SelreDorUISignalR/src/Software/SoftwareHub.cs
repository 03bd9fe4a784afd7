/*
 * Software hub endpoint; like the cloud connector hub it exposes no client-callable methods and
 * exists to carry server pushes from SoftwareHubHelper. The constants are the client handler names
 * passed to SendAsync, so each value must match what clients register exactly, spelling included.
 * DisplayName labels its connect and disconnect log lines, and the constructor shares the static
 * SoftwareHub_ConnectedIds set with BaseHub.
 */
using Microsoft.AspNetCore.Http.Connections;
using Serilog;

namespace SelreDor.UI.SignalR.Software
{    
    public sealed class SoftwareHub : BaseHub
    {
        public const string OnSoftwarePackagesNotifiedMethod = "OnSoftwarePackagesNotified";
        public const string OnSoftwarePackagesErrorNotifiedMethod = "OnSoftwarePackagesErrorNotified";
        public const string OnSofwareInstallationUpdatedNotifiedMethod = "OnSofwareInstallationUpdatedNotified";
        public const string OnAvailablePackageVersionNotifiedMethod = "OnAvailablePackageVersionNotified";
        public const string OnUnavailablePackageNotifiedMethod = "OnUnavailablePackageNotified";
        public const string OnAvailableOperationModeNotifiedMethod = "OnAvailableOperationModeNotified";
        public const string OnUnavailableOperationModeNotificationMethod = "OnUnavailableOperationModeNotification";
        public const string OnDrivesFoundNotificationMethod = "OnDrivesFoundNotification";
        public const string OnDrivesLostNotificationMethod = "OnDrivesLostNotification";        
        public const string OnOperationModeCollectedNotificationMethod = "OnOperationModeCollectedNotification";
        
        protected override string DisplayName => "Software HUB";

        public SoftwareHub() : base(ConnectedClients.SoftwareHub_ConnectedIds)
        {
        }
    }
}
