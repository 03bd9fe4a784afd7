/*
 * Pushes drive, package, operation-mode and installation events to connected clients through
 * SoftwareHubHelper. The constructor switches to the Ready behaviour, which registers one
 * asynchronous handler per event type. Each handler logs the event, turns it into the shape its
 * hub method takes and awaits the hub call. That shape is a DriveDetails list, a wrapper record
 * declared at the end of this class, or the event itself. Because the handlers use ReceiveAsync,
 * the mailbox is suspended until each await finishes, so hub calls run one at a time in arrival
 * order.
 */
namespace SelreDor.UI.Akka.Features.Notification.Actors;

using System.Collections.Generic;
using System.Linq;

using Ixdalin.Foundation;
using Ixdalin.Foundation.Collections.Generic;

using global::Akka.Actor;
using global::Akka.Event;

using SelreDor.UI.Akka.Features.Installation.Actors;
using SelreDor.UI.SignalR.Software;
using SelreDor.UI.Akka.Features.DrivesScanning.Actors;
using SelreDor.UI.Akka.Features.SoftwarePackages.Actors;
using SelreDor.UI.Akka.Features.OperationMode.Actors;
using SelreDor.UI.Akka.Actors;
using SelreDor.UI.Akka.Features.SoftwarePackages.Actors.PackageDescription;
using SelreDor.UI.Akka.Features.SoftwarePackages.Messages.Events;

using PackageAvailableEvent = SelreDor.UI.Akka.Features.SoftwarePackages.Actors.PackageDescription.PackageScannerActor.PackageAvailableEvent;
using PackageUnavailableEvent = SelreDor.UI.Akka.Features.SoftwarePackages.Actors.PackageDescription.PackageScannerActor.PackageUnavailableEvent;
using OperationModeAvailableEvent = SelreDor.UI.Akka.Features.OperationMode.Actors.OperationModeScannerActor.OperationModeAvailableEvent;
using OperationModeUnavailableEvent = SelreDor.UI.Akka.Features.OperationMode.Actors.OperationModeScannerActor.OperationModeUnavailableEvent;
using DrivesFoundEvent = SelreDor.UI.Akka.Features.DrivesScanning.Actors.DriveScannerActor.DrivesFoundEvent;
using DrivesLostEvent = SelreDor.UI.Akka.Features.DrivesScanning.Actors.DriveScannerActor.DrivesLostEvent;
using InstallationStatusChangedEvent = SelreDor.UI.Akka.Features.Installation.Actors.InstallerActor.InstallationStatusChangedEvent;

using SelreDor.UI.Domain.Enumerations;

public sealed class NotifyActor : ReceiveActor
{
    public const string NAME = nameof(NotifyActor);

    private readonly SoftwareHubHelper _hubHelper;
    private readonly ILoggingAdapter _log;

    public NotifyActor(SoftwareHubHelper hubHelper)
    {
        _hubHelper = hubHelper.ThrowIfNull(nameof(hubHelper));
        _log = Context.GetLogger();

        // Become replaces the current behaviour with the handlers that Ready registers; messages
        // of any other type end up in Unhandled.
        Become(Ready);
    }

    public static Props CreateProps(SoftwareHubHelper hubHelper)
    {
        return Props.Create<NotifyActor>(hubHelper);
    }

    /// <summary>
    /// Base Unhandled is not called, so unhandled messages are only logged at debug level and are
    /// not published to the event stream as UnhandledMessage.
    /// </summary>
    protected override void Unhandled(object message)
    {
        _log.Debug("Message Unhandled " + message.GetType().Name);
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
        ReceiveAsync<DrivesFoundEvent>(async msg =>
        {
            // An event carrying no drives produces neither a log line nor a push to clients.
            if (msg.IsEmpty)
            {
                return;
            }

            _log.Info($"Number of Drives Found: {msg.DrivesInfoPriority.Count}");

            // Each drive becomes a DriveDetails built from its name and the text form of its drive
            // type enum; for example, a type of Removable is sent as "Removable".
            List<SelreDor.UI.Akka.Features.DrivesScanning.DTOs.DriveDetails> drives = [];

            msg.DrivesInfoPriority.ForEach(drive =>
            {
                drives.Add(new SelreDor.UI.Akka.Features.DrivesScanning.DTOs.DriveDetails(drive.DriveInfo.Name, drive.DriveInfo.DriveType.ToString()));
            });

            await _hubHelper.NotifyDrivesFound(drives);
        });

        ReceiveAsync<DrivesLostEvent>(async msg =>
        {
            if (msg.IsEmpty)
            {
                return;
            }

            _log.Info($"Number of Drives Lost: {msg.DrivesInfoPriority.Count}");

            // This uses the same mapping as the drives-found handler; only the hub method differs.
            List<SelreDor.UI.Akka.Features.DrivesScanning.DTOs.DriveDetails> drives = [];
            msg.DrivesInfoPriority.ForEach(drive =>
            {
                drives.Add(new SelreDor.UI.Akka.Features.DrivesScanning.DTOs.DriveDetails(drive.DriveInfo.Name, drive.DriveInfo.DriveType.ToString()));
            });

            await _hubHelper.NotifyDrivesLostAsync(drives);
        });

        ReceiveAsync<PackageAvailableEvent>(async packageAvailable =>
        {
            _log.Info($@"- Package: {packageAvailable.Package.PackageDescriptionSummary.PackageItem.Name}
                    - Package Version: {packageAvailable.Package.PackageDescriptionSummary.PackageItem.Version} 
                    - Package Path: {packageAvailable.Package.PackageDescriptionSummaryPath}");

            // The scanner event is converted to a PackageInstaller DTO and then wrapped in
            // PackageInstallerAvailableEvent. The hub receives that wrapper, whose HasDependencies
            // reads through to the DTO.
            await _hubHelper.NotifyAvailableInstallerAsync(packageAvailable.ToPackageInstaller().ToPackageInstallerAvailableEvent());
        });

        ReceiveAsync<PackageUnavailableEvent>(async packageUnavailable =>
        {
            _log.Info($@"- Package unavailable: {packageUnavailable.Package.PackageDescriptionSummary.PackageItem.Name}
                    - Package Version: {packageUnavailable.Package.PackageDescriptionSummary.PackageItem.Version} 
                    - Package Path: {packageUnavailable.Package.PackageDescriptionSummaryPath}");

            // The unavailable path uses the wrapper record that has no HasDependencies property.
            await _hubHelper.NotifyUnavailableInstallerAsync(packageUnavailable.ToPackageInstaller().ToPackageInstallerUnavailableEvent());
        });

        ReceiveAsync<OperationModeAvailableEvent>(async operationModeAvailable =>
        {
            _log.Info($@"- Operation Mode: {operationModeAvailable.OperationMode.OperationModeDescription.DisplayName} 
                    - Operation Mode Version: {operationModeAvailable.OperationMode.OperationModeDescription.Version}
                    - Operation Mode Path: {operationModeAvailable.OperationMode.OperationModeDescriptionPath}");

            // Operation modes follow the same two-step conversion as packages: first to an
            // OperationModeItem DTO, then to its available or unavailable wrapper.
            await _hubHelper.NotifyAvailableOperationModeAsync(operationModeAvailable.ToOperationModeItem().ToOperationModeItemAvailableEvent());
        });

        ReceiveAsync<OperationModeUnavailableEvent>(async operationModeUnavailable =>
        {
            _log.Info($@"- Operation Mode unavailable: {operationModeUnavailable.OperationMode.OperationModeDescription.DisplayName} 
                    - Operation Mode Version: {operationModeUnavailable.OperationMode.OperationModeDescription.Version} 
                    - Operation Mode Path: {operationModeUnavailable.OperationMode.OperationModeDescriptionPath}");

            await _hubHelper.NotifyOperationModeLostAsync(operationModeUnavailable.ToOperationModeItem().ToOperationModeItemUnavailabeEvent());
        });

        ReceiveAsync<PackagesInstalledMapped>(async msg =>
        {
            // Packages is a success-or-error result. On error the specific cause is not forwarded,
            // and clients always receive CommunicationError.TIMEOUT, the one error 016 defines.
            if (msg.Packages.IsOk)
            {
                // Ok is read only after IsOk is true. The count is logged first, then the whole Ok
                // sequence is handed to the hub.
                _log.Info($"Packages: {msg.Packages.Ok.Count()}");
                await _hubHelper.NotifySoftwarePackagesAsync(msg.Packages.Ok);
            }
            else
            {
                _log.Info("Error - SoftwarePackageInstalled");
                await _hubHelper.NotifySoftwarePackagesErrorAsync(CommunicationError.TIMEOUT);
            }
        });

        ReceiveAsync<InstallationStatusChangedEvent>(async msg =>
        {
            _log.Info($@"- Package Name: {msg.InstallationStatusChanged.Package.Name}
                    - Package Version: {msg.InstallationStatusChanged.Package.Version}
                    - Installation Status: {msg.InstallationStatusChanged.Status}");

            // The event itself is handed to the hub, with no DTO conversion, unlike the package
            // and operation-mode handlers.
            await _hubHelper.NotifyInstallationUpdatedAsync(msg);
        });

        ReceiveAsync<ScannerManagerActor.OperationModeCollectedEvent>(async msg =>
        {
            _log.Info("Operation Mode: " + msg.OperationMode.Name);

            // The collected operation mode is also forwarded as the event itself; only its Name is
            // logged.
            await _hubHelper.NotifyOperationModeAsync(msg);
        });
    }

    /// <summary>
    /// Records give value equality over the wrapped DTO, and Create is a named shortcut for the
    /// constructor.
    /// </summary>
    public sealed record OperationModeItemAvailableEvent(DTOs.OperationModeItem OperationModeItem)
    {
        /// <summary>
        /// Only the two available wrappers expose HasDependencies; the unavailable wrappers carry
        /// just the DTO.
        /// </summary>
        public bool HasDependencies => OperationModeItem.HasDependencies;

        public static OperationModeItemAvailableEvent Create(DTOs.OperationModeItem operationModeItem)
        {
            return new OperationModeItemAvailableEvent(operationModeItem);
        }
    }

    public sealed record OperationModeItemUnavailableEvent(DTOs.OperationModeItem OperationModeItem)
    {
        public static OperationModeItemUnavailableEvent Create(DTOs.OperationModeItem operationModeItem)
        {
            return new OperationModeItemUnavailableEvent(operationModeItem);
        }
    }

    public sealed record PackageInstallerAvailableEvent(DTOs.PackageInstaller PackageInstaller)
    {
        public bool HasDependencies => PackageInstaller.HasDependencies;

        public static PackageInstallerAvailableEvent Create(DTOs.PackageInstaller packageInstaller)
        {
            return new PackageInstallerAvailableEvent(packageInstaller);
        }
    }

    public sealed record PackageInstallerUnavailableEvent(DTOs.PackageInstaller PackageInstaller)
    {
        public static PackageInstallerUnavailableEvent Create(DTOs.PackageInstaller packageInstaller)
        {
            return new PackageInstallerUnavailableEvent(packageInstaller);
        }
    }
}
