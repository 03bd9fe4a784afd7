/*
 * Receives events about drives, downloads, packages, operation modes and installations, and
 * forwards each one to the UI through the hub helper, sometimes turning it into a transfer object
 * first. The constructor checks the helper for null, builds a logger under the actor's name and
 * switches to the Ready behaviour, which registers the handlers. Each handler logs the event and
 * then awaits one hub call. ReceiveAsync keeps the actor from taking its next message until that
 * call finishes, so notifications leave in the order they arrived.
 */
using System;
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Linq;
using Akka.Actor;
using Akka.Logger.Serilog;
using Ixdalin.Foundation;
using Ixdalin.Foundation.Akka.LogHandler;
using Ixdalin.Foundation.Collections.Generic;
using SelreDor.UI.Akka.DTO;
using SelreDor.UI.Akka.DTO.Contract;
using SelreDor.UI.Akka.IPC.Types;
using SelreDor.UI.Akka.Messages.Event;
using SelreDor.UI.Akka.ValueObject.Contract;
using SelreDor.UI.Domain.Enumerations;
using SelreDor.UI.SignalR.Utils;

namespace SelreDor.UI.Akka.Notification.Actors
{
    public class NotifyActor : ReceiveActor
    {
        public const string Name = "NotifyActor";

        #region Private fields

        private readonly ILogging _log;
        private readonly HubHelper _hubHelper;

        #endregion

        public NotifyActor(HubHelper hubHelper)
        {
            _hubHelper = hubHelper.ThrowIfNull(nameof(hubHelper));
            _log = new Logging(Name, Context.GetLogger<SerilogLoggingAdapter>());
            // Calling Become here makes Ready's handlers the starting behaviour; without it the
            // actor would match no message and would send every message to Unhandled.
            this.Become(this.Ready);
        }

        /// <summary>
        /// Props.Create passes the helper on as the constructor argument, so every actor built from
        /// these Props gets it.
        /// </summary>
        public static Props CreateProps(HubHelper hubHelper)
        {
            return Props.Create<NotifyActor>(hubHelper);
        }

        /// <summary>
        /// This override does not call the base, so unmatched messages are only logged at debug
        /// level under their type name and are not published as unhandled-message events.
        /// </summary>
        protected override void Unhandled(object message)
        {
            _log.Debug(message.GetType().Name, $"Message Unhandle");
        }

        protected override void PreStart()
        {
            _log.Debug("Started.");
            base.PreStart();
        }

        protected override void PostStop()
        {
            _log.Debug("Stopped.");
            base.PostStop();
        }

        private void Ready()
        {
            // Maps each drive to a DriveDetails made of its name and its drive type as text before
            // notifying. Drives is enumerated twice: once to count it for the log and once to map
            // it.
            this.ReceiveAsync<DrivesFound>(async msg =>
               {
                   _log.Info(nameof(DrivesFound), $"Number of Drives Found: {msg.Drives.Count()}");

                   List<DriveDetails> drives = new();
                   msg.Drives.ForEach(drive => drives.Add(new DriveDetails(drive.Name, drive.DriveType.ToString())));
                   await _hubHelper.NotifyDrivesFound(drives);
               });

            // Uses the same mapping as for found drives but sends the result through the
            // lost-drives notification.
            this.ReceiveAsync<DrivesLost>(async msg =>
               {
                   _log.Info(nameof(DrivesLost), $"Number of Drives Lost: {msg.Drives.Count()}");

                   List<DriveDetails> drives = new();
                   msg.Drives.ForEach(drive => drives.Add(new DriveDetails(drive.Name, drive.DriveType.ToString())));
                   await _hubHelper.NotifyDrivesLostAsync(drives);
               });

            // Only signals that a scan finished; nothing from the message is forwarded and the log
            // text is empty.
            this.ReceiveAsync<DrivesScanned>(async msg =>
                                             {
                                                 _log.Info(nameof(DrivesScanned), string.Empty);
                                                 await _hubHelper.NotifyDrivesScanned();
                                             });

            // The progress record is forwarded unchanged. The log uses the record's generated
            // ToString, so a total of 10 with 4 downloaded appears as "DownloadProgress { Total =
            // 10, Downloaded = 4 }".
            this.ReceiveAsync<DownloadProgress>(async msg =>
                                                {
                                                    _log.Info(nameof(DownloadProgress), $"Progress: {msg}");
                                                    await _hubHelper.NotifyDownloadProgress(msg);
                                                });

            // Builds a PackageInstaller from the package's name and version, the component's name,
            // metadata file name and timeout, and the path and license carried on the message.
            this.ReceiveAsync<PackageAvailable>(async msg =>
               {
                   _log.Info(nameof(PackageAvailable), $"Package Available: {msg.PackageSummary.Package.Name}, {msg.PackageSummary.Package.Version}");

                   IPackageItem package = msg.PackageSummary.Package;
                   ISoftwareComponent component = msg.PackageSummary.Component;
                   await _hubHelper.NotifyAvailableInstallerAsync(new PackageInstaller(package.Name, component.Name, package.Version, component.MetadataFilename, component.Timeout, msg.FullPath, msg.License));
               });

            // Only the name, version and path are passed on.
            this.ReceiveAsync<PackageUnavailable>(async msg =>
               {
                   _log.Info(nameof(PackageUnavailable), $"Package unavailable: {msg.Package.Name}, {msg.Package.Version}, {msg.FullPath}");

                   await _hubHelper.NotifyUnavailableInstallerAsync(new PackageInstallerLost(msg.Package.Name, msg.Package.Version, msg.FullPath));
               });

            // Copies nine values from the details, including the package list, into an
            // OperationModeItem in constructor order.
            this.ReceiveAsync<OperationModeAvailable>(async msg =>
            {
                _log.Info(nameof(OperationModeAvailable), $"Operation Mode: {msg.OperationModeDetails.DisplayName} - Operation Mode Version: {msg.OperationModeDetails.Version}");

                var operationModeDetails = msg.OperationModeDetails;
                await _hubHelper.NotifyAvailableOperationModeAsync(new OperationModeItem(
                   operationModeDetails.Name,
                   operationModeDetails.DisplayName,
                   operationModeDetails.Version,
                   operationModeDetails.Timeout,
                   operationModeDetails.DisplayTimeout,
                   operationModeDetails.MetadataFileName,
                   operationModeDetails.Directory,
                   operationModeDetails.License,
                   operationModeDetails.Packages));
            });

            // Unlike the package case, the whole message goes to the hub helper rather than a new
            // object.
            this.ReceiveAsync<OperationModeUnavailable>(async msg =>
            {
                _log.Info(nameof(OperationModeUnavailable), $"Operation Mode unavailable: {msg.DisplayName} - Operation Mode Version: {msg.Version} - Operation Mode Path: {msg.FullPath}");

                await _hubHelper.NotifyOperationModeLostAsync(msg);
            });

            // The failed component's name is not logged here; it reaches the UI only inside the
            // forwarded message.
            this.ReceiveAsync<DownloadFailed>(async msg =>
            {
                _log.Info(nameof(DownloadFailed), string.Empty);
                await _hubHelper.NotifyDownloadFailed(msg);
            });

            // The Result decides the branch. On success the package list is counted for the log
            // and sent as it is. On failure the error is not passed on, and the UI receives only
            // CommunicationError.ResponseFailure. Both log lines are tagged with the
            // SoftwarePackageInstalled name.
            this.ReceiveAsync<PackagesInstalledMapped>(async msg =>
                                                       {
                                                           if (msg.Packages.IsOk)
                                                           {
                                                               _log.Info(nameof(SoftwarePackageInstalled), $"Packages: {msg.Packages.Ok.Count()}");
                                                               await _hubHelper.NotifySoftwarePackagesAsync(msg.Packages.Ok);
                                                           }
                                                           else
                                                           {
                                                               _log.Info(nameof(SoftwarePackageInstalled), $"Error");
                                                               await _hubHelper.NotifySoftwarePackagesErrorAsync(CommunicationError.ResponseFailure);
                                                           }
                                                       });

            // Forwarded whole; the log shows the package name and the installation status.
            this.ReceiveAsync<InstallationUpdated>(async msg =>
                                                   {
                                                       _log.Info(nameof(InstallationUpdated), $"Package Name: {msg.Package.Name}, Installation Status: {msg.Status}");
                                                       await _hubHelper.NotifyInstallationUpdatedAsync(msg);
                                                   });

            // Only the collected operation mode is passed to the hub helper, not the message.
            this.ReceiveAsync<OperationModeCollected>(async msg =>
               {
                   _log.Info(nameof(OperationModeCollected), $"Operation Mode: {msg.OperationMode.Name}");
                   await _hubHelper.NotifyOperationMode(msg.OperationMode);
               });
        }
    }
}
