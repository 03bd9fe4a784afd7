/*
 * SignalR hub whose constants name the client-side methods HubHelper invokes; its connected ids
 * are kept in ConnectedClients.SoftwareHub_ConnectedIds, which is passed to BaseHub.
 */
using Microsoft.AspNetCore.SignalR;

namespace SelreDor.UI.SignalR.Utils;

public class SoftwareHub : BaseHub
{
    /// <summary>
    /// Client code must register handlers under these string values, not the constant names; for
    /// example OnDownloadProgressNotificationMethod sends "DownloadProgressNotification", without
    /// the On prefix.
    /// </summary>
    public const string OnSoftwarePackagesNotifiedMethod = "OnSoftwarePackagesNotified";
    public const string OnSoftwarePackagesErrorNotifiedMethod = "OnSoftwarePackagesErrorNotified";
    public const string OnSofwareInstallationUpdatedNotifiedMethod =
        "OnSofwareInstallationUpdatedNotified";
    public const string OnAvailablePackageVersionNotifiedMethod = "OnAvailablePackageVersionNotified";
    public const string OnUnavailablePackageNotifiedMethod = "OnUnavailablePackageNotified";
    public const string OnAvailableOperationModeNotifiedMethod = "OnAvailableOperationModeNotified";
    public const string OnUnavailableOperationModeNotificationMethod =
        "OnUnavailableOperationModeNotification";
    public const string OnDownloadFailedMethod = "OnDownloadFailed";
    public const string OnDrivesScannedNotification = "OnDrivesScannedNotification";
    public const string OnDrivesFoundNotificationMethod = "OnDrivesFoundNotification";
    public const string OnDrivesLostNotificationMethod = "OnDrivesLostNotification";
    public const string OnDownloadProgressNotificationMethod = "DownloadProgressNotification";
    public const string OnOperationModeCollectedNotificationMethod =
        "OnOperationModeCollectedNotification";

    protected override string DisplayName { get; } = "Software HUB";

    /// <summary>
    /// The constructor base call can only pass a static member, so every hub instance SignalR
    /// creates per invocation shares the same connected-id collection.
    /// </summary>
    public SoftwareHub() : base(ConnectedClients.SoftwareHub_ConnectedIds)
    {
    }
}
