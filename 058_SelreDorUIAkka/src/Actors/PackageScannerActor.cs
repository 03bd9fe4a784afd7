/*
 * Keeps track of which package description files on the currently reported drives are valid and
 * usable in the present operation mode, and tells a notification child actor as packages become
 * available or unavailable. Each DrivesFound message, received through the pub/sub topic
 * subscribed at start, first retires drives that vanished, then scans the drives for the
 * configured file name, prunes packages whose files are gone, and starts one validator child per
 * newly seen file. Validation results come back as PackageDescriptionValidated; compatible valid
 * packages are stored per drive root and announced. CollectAvailablePackages replays all stored
 * packages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Akka.Actor;
using Akka.Cluster.Tools.PublishSubscribe;
using Akka.Logger.Serilog;
using Ixdalin.Foundation;
using Ixdalin.Foundation.Akka.DependencyInjection;
using Ixdalin.Foundation.Akka.LogHandler;
using Ixdalin.Foundation.Collections.Generic;
using Microsoft.Extensions.Options;
using SelreDor.UI.Akka.Configurations;
using SelreDor.UI.Akka.Messages.Command;
using SelreDor.UI.Akka.Messages.Event;
using SelreDor.UI.Akka.Notification.Services.Contract;
using SelreDor.UI.Akka.Services.Contract;
using SelreDor.UI.Akka.PackageDescription;
using System.IO.Abstractions;
using System.IO;

namespace SelreDor.UI.Akka.Actors
{
    /// <summary>
    /// Actor responsible for the scan process.<br/>
    ///
    /// Performs periodic of scans to detect for connecting or disconnecting Removable Media 
    /// Drives and scans the drive for any package description files.
    /// </summary>
    public class PackageScannerActor : ReceiveActor
    {
        /// <summary>
        /// The actor name.
        /// </summary>
        public const string Name = nameof(PackageScannerActor);

        /// <summary>
        /// Topics list
        /// </summary>
        private readonly IEnumerable<string> _topicsSubscribe = new List<string>
        {
            nameof(DrivesFound)
        };

        /// <summary>
        /// Detected drives.
        /// </summary>
        private readonly List<IFileInfo> _packageDescriptionsDetected = new();

        /// <summary>
        /// Package descriptions allocation by drive.
        /// </summary>
        private readonly IDictionary<string, List<PackageAvailable>> _packagesInAvailableDrives =
            new Dictionary<string, List<PackageAvailable>>();

        private readonly ILogging _log;
        /// <summary>
        /// Distributed pub/sub mediator of this actor system, used here only for subscribing and
        /// unsubscribing topics.
        /// </summary>
        private readonly IActorRef _mediator;
        private readonly ISelreDorUIAkkaActorFactory _actorFactory;
        private readonly INotificationActorFactory _notifyActorFactory;
        private readonly IFileScanningService _fileScanningService;
        private readonly IOperationModeService _operationModeService;
        private readonly PackageDescriptionOptions _options;
        /// <summary>
        /// Child created once in the constructor; receives every PackageAvailable and
        /// PackageUnavailable notification this actor sends.
        /// </summary>
        private readonly IActorRef _notifyActor;
        private readonly TimeSpan _timeout;

        /// <summary>
        /// Gets the <see cref="PackageScannerActor"/> properties.
        /// </summary>
        /// <returns>The <see cref="PackageScannerActor"/> properties.</returns>
        public static Props CreateProps(
            IOptions<PackageDescriptionOptions> options,
            ISelreDorUIAkkaActorFactory actorFactory,
            INotificationActorFactory notifyActorFactory,
            IFileScanningService fileScanningService,
            IOperationModeService operationModeService)
        {
            return Props.Create(() => new PackageScannerActor(options, actorFactory, notifyActorFactory, fileScanningService, operationModeService));
        }

        /// <summary>
        /// Gets the <see cref="PackageScannerActor"/> properties.
        /// </summary>
        /// <returns>The <see cref="PackageScannerActor"/> properties.</returns>
        /// <remarks>This constructor is used for TestKit.</remarks>
        public static Props CreateProps(
            IOptions<PackageDescriptionOptions> options,
            ISelreDorUIAkkaActorFactory actorFactory,
            IFileScanningService fileScanningService,
            IOperationModeService operationModeService,
            ICanTell infoActor)
        {
            return Props.Create<PackageScannerActor>(options, actorFactory, fileScanningService, operationModeService, infoActor);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PackageScannerActor"/> class.
        /// </summary>
        public PackageScannerActor(
            IOptions<PackageDescriptionOptions> options,
            ISelreDorUIAkkaActorFactory actorFactory,
            INotificationActorFactory notifyActorFactory,
            IFileScanningService fileScanningService,
            IOperationModeService operationModeService)
        {
            _actorFactory = actorFactory.ThrowIfNull();
            _notifyActorFactory = notifyActorFactory;
            _fileScanningService = fileScanningService.ThrowIfNull();
            _operationModeService = operationModeService.ThrowIfNull();
            // Both the options wrapper and its Value are null-checked, so a missing configuration
            // fails at construction.
            _options = options.ThrowIfNull().Value.ThrowIfNull();
            _log = new Logging(Name, Context.GetLogger());
            _mediator = DistributedPubSub.Get(Context.System).Mediator;
            // Creating the notifier from this actor's context makes it a child, so it is stopped
            // together with this actor.
            _notifyActor = _notifyActorFactory.CreateActor("NotifyActor", Context);
            _timeout = TimeSpan.FromSeconds(5);

            Become(Ready);
        }

        /// <inheritdoc/>
        protected override void Unhandled(object message)
        {
            _log.Debug(message.GetType().Name, "Message Unhandle");
        }

        /// <inheritdoc/>
        protected override void PreStart()
        {
            _log.Debug("Started.");

            // Subscribing to the DrivesFound topic is how DrivesFound messages published elsewhere
            // reach this actor.
            _topicsSubscribe.ForEach(topic => _mediator.Tell(new Subscribe(topic, Self)));

            base.PreStart();
        }

        /// <inheritdoc/>
        protected override void PostStop()
        {
            _log.Debug("Stopped.");

            // Matching unsubscribe so the mediator stops delivering to a stopped actor.
            _topicsSubscribe.ForEach(topic => _mediator.Tell(new Unsubscribe(topic, Self)));

            base.PostStop();
        }

        /// <inheritdoc/>
        protected override void PreRestart(Exception cause, object message)
        {
            base.PreRestart(cause, message);
        }

        /// <summary>
        /// State 'ready'. In this state the actor reacts to messages.
        /// </summary>
        private void Ready()
        {
            Receive<DrivesFound>(msg =>
            {
                ScanPackageDescription(msg);
            });

            Receive<CollectAvailablePackages>(msg =>
            {
                _log.Info(nameof(CollectAvailablePackages), $"Collecting available packages");
                // Replays the current state without rescanning; packages already announced are
                // sent again.
                HandleCollectAvailablePackages();
            });

            // fail validation
            Receive<PackageDescriptionValidated>(msg => msg.Info.IsError,
                msg =>
                {
                    // Log an error showing why the Package Description is invalid
                    _log.Error(nameof(PackageDescriptionValidated), $"Package Description Invalid: {msg.PackageDescriptionFile.FullName}, Cause: {msg.Info.Error.Message}");

                    // If the Package Description is invalid, Stop the PackageDescriptionValidatorActor
                    Context.Stop(Sender);
                });

            // succeed validation
            Receive<PackageDescriptionValidated>(msg => msg.Info.IsOk,
                msg =>
                {
                    // The validator child is stopped here, as in the IsError handler; in both
                    // cases the file stays in _packageDescriptionsDetected, so it is not validated
                    // again until a scan stops finding it.
                    _log.Info(nameof(PackageDescriptionValidated), $"Package Description Valid: {msg.PackageDescriptionFile.FullName}");

                    // If the Package Description is valid, Stop the PackageDescriptionValidatorActor
                    Context.Stop(Sender);

                    var operationMode = _operationModeService.GetOperationMode().Name;

                    // Packages that do not list the current mode are neither stored nor announced,
                    // although their file remains marked as detected.
                    var isCompatibleToCurrentOperationMode = IsPackageCompatible(msg.Info.Ok, operationMode);

                    if (isCompatibleToCurrentOperationMode)
                    {
                        // The package's root picks the bucket, e.g. FullPath E:\Pkg gives E:\;
                        // this must equal a drive Name reported in DrivesFound for the package to
                        // be kept.
                        var availablePackagesDrive = Path.GetPathRoot(msg.Info.Ok.FullPath);

                        // If the drive was removed while validation ran, its key is gone and the
                        // result is silently dropped.
                        if (_packagesInAvailableDrives.ContainsKey(availablePackagesDrive))
                        {
                            _packagesInAvailableDrives[availablePackagesDrive].Add(msg.Info.Ok);

                            _notifyActor.Tell(msg.Info.Ok);
                        }
                    }
                });
        }

        private void HandleCollectAvailablePackages()
        {
            foreach (var kvp in _packagesInAvailableDrives)
            {
                foreach (var package in kvp.Value)
                {
                    _notifyActor.Tell(package);
                }
            }
        }

        /// <summary>
        /// Runs the whole rescan for one DrivesFound snapshot; the steps run in a fixed order
        /// because later ones rely on the drive keys and detected-file list prepared by earlier
        /// ones.
        /// </summary>
        private void ScanPackageDescription(DrivesFound message)
        {
            // validate removed drives before scanning;
            // there are scanned packages for at least one removed drive
            foreach (var scannedDrive in _packagesInAvailableDrives.Keys
                .Where(scannedDrive => !message.Drives.Any(drive => drive.Name.Equals(scannedDrive))))
            {
                // drive was removed: packages in drive are unavailable
                foreach (var package in _packagesInAvailableDrives[scannedDrive])
                {
                    // A drive missing from the new snapshot takes all its stored packages with it,
                    // each announced as unavailable.
                    _log.Debug($"package {package.PackageSummary.Package.Name} got unavailable due to lost drive {scannedDrive}");
                    _notifyActor.Tell(
                        new PackageUnavailable(
                            package.PackageSummary.Package.Name,
                            package.PackageSummary.Package.Version,
                            package.FullPath));
                }

                // Dropping the key also makes later validation results for this drive be
                // discarded.
                _packagesInAvailableDrives.Remove(scannedDrive);
            }

            // New drives get an empty bucket; existing drives keep theirs, so already announced
            // packages are not announced again.
            message.Drives.ForEach(drive => AddDrive(drive.Name));

            // proceed with scanning
            var filesFound = _fileScanningService.ScanFiles(_options.Filename, message.Drives);

            // Forgetting files that were not found again means a file that is removed and later
            // reappears is validated anew.
            _packageDescriptionsDetected.RemoveAll(file =>
            {
                return !filesFound.Any(x => x.FullName.Equals(file.FullName));
            });

            // With no files at all, every stored package is announced unavailable and each drive
            // bucket is emptied, but the drive keys stay so later valid packages can still be
            // stored.
            if (!filesFound.Any())
            {
                // all packages for all drives are unavailable
                foreach (var kvp in _packagesInAvailableDrives)
                {
                    foreach (var package in kvp.Value)
                    {
                        _log.Debug($"package {package.PackageSummary.Package.Name} got unavailable due to no files found");
                        _notifyActor.Tell(
                            new PackageUnavailable(
                                package.PackageSummary.Package.Name,
                                package.PackageSummary.Package.Version,
                                package.FullPath));
                    }

                    _packagesInAvailableDrives[kvp.Key] = new List<PackageAvailable>();
                }

                // Returning skips the per-package pruning and validator start, which have nothing
                // to work on.
                return;
            }

            var availablePackages = _packagesInAvailableDrives
                .Select(kvp => kvp.Value);

            // A stored package survives only if some found file's DirectoryName equals its
            // FullPath, so FullPath is compared as the folder holding the description file, e.g.
            // file E:\Pkg\x.xml keeps package E:\Pkg.
            foreach (var availablePackagesPerDrive in availablePackages)
            {
                // some packages for some drives are unavailable
                foreach (var package in availablePackagesPerDrive
                    .Where(package => !filesFound.Any(x => x.DirectoryName.Equals(package.FullPath)))
                    .ToList())
                {
                    _log.Debug($"package {package.PackageSummary.Package.Name} got unavailable due to file not found");
                    _notifyActor.Tell(
                        new PackageUnavailable(
                            package.PackageSummary.Package.Name,
                            package.PackageSummary.Package.Version,
                            package.FullPath));
                    // Removing from the list being filtered works because ToList took a snapshot
                    // before the loop.
                    availablePackagesPerDrive.Remove(package);
                }
            }

            filesFound.ForEach(file =>
            {
                // Files already sent for validation are skipped, so each file is validated once
                // per continuous presence.
                if (_packageDescriptionsDetected.Any(x => x.FullName.Equals(file.FullName)))
                {
                    return;
                }

                // One validator child per new file; it answers with PackageDescriptionValidated
                // and is stopped by the handlers in Ready.
                var validatorActor = _actorFactory.CreateActor(
                    PackageDescriptionValidatorActor.Name,
                    Context);

                // Marked before validation completes so the next scan does not start a second
                // validator for the same file.
                _packageDescriptionsDetected.Add(file);

                // Retry count, initial back-off in seconds and its growth factor all come from
                // configuration and are passed to the validator unchanged.
                validatorActor.Tell(
                    new ValidatePackageDescription(
                        file,
                        _options.MaximumRetryAttempts,
                        TimeSpan.FromSeconds(_options.BackoffTimeInSeconds),
                        _options.BackoffTimeIncreaseFactor));
            });
        }

        /// <summary>
        /// Adds a Drive to <see cref="_packagesInAvailableDrives" />.
        /// </summary>
        /// <param name="drive">Drive. </param>
        private void AddDrive(string drive)
        {
            // Idempotent: an existing bucket and its packages are left as they are.
            if (!_packagesInAvailableDrives.ContainsKey(drive))
            {
                _packagesInAvailableDrives.Add(drive, new List<PackageAvailable>());
            }
        }

        /// <summary>
        /// Check if the package is compatible with the current operation mode.
        /// </summary>
        /// <param name="packageAvailable">Package Available.</param>
        /// <param name="operationMode">Current Operation Mode.</param>
        /// <returns>true if is compatible.</returns>
        private bool IsPackageCompatible(PackageAvailable packageAvailable, string operationMode)
        {
            // A package that lists no software module types is never compatible with any mode.
            if (!packageAvailable.PackageSummary.SoftwareModuleTypes.Any())
            {
                return false;
            }

            // The comparison ignores case under the invariant culture, so a type of OPERATE would
            // match a mode named Operate.
            return packageAvailable.PackageSummary.SoftwareModuleTypes.Any(
                x => x.Equals(operationMode, StringComparison.InvariantCultureIgnoreCase));
        }
    }
}
