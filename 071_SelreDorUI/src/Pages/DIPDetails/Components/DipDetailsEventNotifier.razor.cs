/*
 * Receives installation-status events from the software hub and turns each accepted event into an
 * on-screen notification. RegisterListeners subscribes HandleInstallationUpdate to a named hub
 * method, but only when a connection was supplied. The handler keeps the last accepted event in a
 * field and compares each new event against it to drop repeats. Each accepted event is converted
 * to an Operation. In-progress operations show a permanent INFO notification, while terminal ones
 * show an ERROR or SUCCESS notification with a timeout.
 */
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.DependencyInjection;
using SelreDor.UI.Akka;
using SelreDor.UI.Akka.Contracts;
using SelreDor.UI.Akka.Features.Installation.Actors;
using SelreDor.UI.Resources;
using SelreDor.UI.Shared;
using SelreDor.UI.ViewModels.EventNotifier;

namespace SelreDor.UI.Pages.DIPDetails.Components
{
    public class DipDetailsEventNotifier : BaseEventNotifier
    {
        /// <summary>
        /// Holds the most recently accepted event and is null until the first one arrives; both
        /// repeat filters compare against it.
        /// </summary>
        private InstallerActor.InstallationStatusChangedEvent _installationStatusChanged;

        protected override void RegisterListeners()
        {
            // Without a connection nothing is subscribed, so this notifier never shows anything.
            if (SoftwareHubConnection is null)
                return;

            // The method name must match the name the server sends exactly, spelling included, or
            // no event is ever delivered.
            SoftwareHubConnection.On<InstallerActor.InstallationStatusChangedEvent>(
                "OnSofwareInstallationUpdatedNotified",
                HandleInstallationUpdate);
        }

        internal void HandleInstallationUpdate(InstallerActor.InstallationStatusChangedEvent installationStatusChanged)
        {
            if (_installationStatusChanged is not null)
            {
                // Drops a late event for an installation already reported as finished, matched by
                // correlation id, unless the new event marks a fresh start of that installation.
                if (_installationStatusChanged.InstallationStatusChanged.CorrelationId.Equals(installationStatusChanged.InstallationStatusChanged.CorrelationId) &&
                    _installationStatusChanged.Finished &&
                    !installationStatusChanged.Started)
                {
                    return;
                }
            }

            // Consecutive Installing events are dropped whatever their correlation id, so the
            // permanent Installing notification is not shown again on each progress update.
            if (_installationStatusChanged is not null &&
                _installationStatusChanged.Installing &&
                installationStatusChanged.Installing)
            {
                return;
            }

            // The event is stored before the switch, so an operation with no case below still
            // becomes the reference for the next comparison, even though it shows nothing.
            _installationStatusChanged = installationStatusChanged;

            var operation = installationStatusChanged.InstallationStatusChanged.Status.ConvertToOperation();

            // Operations without a case fall through silently and leave the current notification
            // as it is.
            switch (operation)
            {
                case Operation.STARTED:
                    {
                        ShowPermanentNotification(new NotificationParameter(NotificationType.INFO, EventNotifierResource.Lbl_Starting));
                        break;
                    }
                case Operation.DOWNLOADING:
                    {
                        ShowPermanentNotification(new NotificationParameter(NotificationType.INFO, EventNotifierResource.Lbl_Downloading));
                        break;
                    }
                case Operation.FINISH_DOWNLOAD_FAILED:
                    {
                        ShowNotificationWithTimeout(new NotificationParameter(NotificationType.ERROR, EventNotifierResource.Lbl_DownloadFailed));
                        break;
                    }
                case Operation.FINISH_ERROR:
                case Operation.FINISH_ERROR_METADATA:
                case Operation.FINISH_ERROR_TIMEOUT_METADATA:
                    {
                        ShowNotificationWithTimeout(new NotificationParameter(NotificationType.ERROR, EventNotifierResource.Lbl_InstallationFailed));
                        break;
                    }
                case Operation.FINISH_SUCCESS:
                    {
                        ShowNotificationWithTimeout(new NotificationParameter(NotificationType.SUCCESS, EventNotifierResource.Lbl_InstallationFinishedWithSuccess));
                        break;
                    }
                case Operation.INSTALLING:
                    {
                        ShowPermanentNotification(new NotificationParameter(NotificationType.INFO, EventNotifierResource.Lbl_Installing));
                        break;
                    }
            }
        }
    }
}
