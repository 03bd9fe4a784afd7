/*
 * Tracks software-package description files found on drives and on repositories the auto-updater
 * reports, and tells a notification actor which packages are available or gone. The actor first
 * waits for the DIVAR IP details reply to learn the device model, stashing other messages, then
 * switches to the Ready behaviour and replays them. Drive and repository events register a
 * PackagesRepository, scan for description files and feed each one back to the actor as an
 * ArtifactFoundEvent, which parses and checks the package and hands it to a new validator child. A
 * successful validation plus a compatibility check against the operation mode and model marks the
 * package Valid and announces it; lost files, drives or repositories turn into ArtifactLostEvent
 * messages that remove packages again.
 */
using Akka.Actor;
using Akka.Event;
using Akka.Hosting;
using Akka.Util.Internal;

using Microsoft.Extensions.Options;

using SelreDor.UI.About.Actors;
using SelreDor.UI.Akka.Configurations;
using static SelreDor.UI.Akka.DTOs;
using static SelreDor.UI.Akka.Features.AutoUpdate.Actors.AutoUpdater;
using SelreDor.UI.Akka.Features.DrivesScanning.Actors;
using static SelreDor.UI.Akka.Features.DrivesScanning.Actors.DriveScannerActor;
using SelreDor.UI.Akka.Features.Notification.Services.Contract;
using SelreDor.UI.Akka.Features.OperationMode.Services;
using SelreDor.UI.Akka.Features.SoftwarePackages.Services;
using SelreDor.UI.Akka.Services.Contract;
using SelreDor.UI.CrossCutting.Extensions;
using System.Diagnostics.CodeAnalysis;
using System.IO.Abstractions;
using System.Text;
using static SelreDor.UI.Akka.ValueObjects;

namespace SelreDor.UI.Akka.Features.SoftwarePackages.Actors.PackageDescription;

/// <summary>
/// Implements IWithUnboundedStash so that messages arriving before the model is known can be held
/// back and replayed later.
/// </summary>
[ExcludeFromCodeCoverage]
public sealed class PackageScannerActor : ReceiveActor, IWithUnboundedStash
{
    #region Public API

    public const string NAME = nameof(PackageScannerActor);
    #endregion

    #region Constructors
    /// <summary>
    /// Runs inside the actor context, so the notification child and the logger can be created here;
    /// options are read once and stay fixed for the actor's lifetime.
    /// </summary>
    public PackageScannerActor(
        IOptions<PackageDescriptionOptions> packageDescriptionOptions,
        IOptions<ScannerOptions> scannerOptions,
        ISelreDorUIAkkaActorFactory actorFactory,
        INotificationActorFactory notifyActorFactory,
        IFileScanningService fileScanningService,
        IOperationModeService operationModeService,
        IPackageDescriptionService packageDescriptionService,
        IFileSystem fileSystem,
        IRequiredActor<IDivarIPInformationActor> divarIpActor)
    {
        // Dependency Injection
        _actorFactory = actorFactory;
        // The notification actor is created as a child of this actor under the name "NotifyActor",
        // so it stops when this actor stops.
        _notifyActor = notifyActorFactory.CreateActor("NotifyActor", Context);
        _fileScanningService = fileScanningService;
        _operationModeService = operationModeService;
        _packageDescriptionOptions = packageDescriptionOptions.Value;
        _scannerOptions = scannerOptions.Value;
        _packageDescriptionService = packageDescriptionService;
        _fileSystem = fileSystem;
        _divarIpActor = divarIpActor;

        // Default
        _log = Context.GetLogger();
        _eventStream = Context.System.EventStream;
        // DipModel is the first behaviour; the handlers registered by Ready only apply after it
        // switches.
        Become(DipModel);
    }

    #endregion

    #region Overrides of UntypedActor
    /// <summary>
    /// Set by Akka because the class implements IWithUnboundedStash; it holds messages until
    /// UnstashAll is called.
    /// </summary>
    public IStash Stash { get; set; }

    /// <summary>
    /// Captures the dependencies in a Props factory so Akka can build a fresh instance of the
    /// actor, for example on restart.
    /// </summary>
    public static Props CreateProps(
        IOptions<PackageDescriptionOptions> options,
        IOptions<ScannerOptions> scannerOptions,
        ISelreDorUIAkkaActorFactory actorFactory,
        INotificationActorFactory notifyActorFactory,
        IFileScanningService fileScanningService,
        IOperationModeService operationModeService,
        IPackageDescriptionService packageDescriptionService,
        IFileSystem fileSystem,
        IRequiredActor<IDivarIPInformationActor> divarIpActor
        )
    {
        return Props.Create(() =>
            new PackageScannerActor(
                options,
                scannerOptions,
                actorFactory,
                notifyActorFactory,
                fileScanningService,
                operationModeService,
                packageDescriptionService,
                fileSystem,
                divarIpActor
                )
            );
    }


    /// <summary>
    /// Every message that no handler of the current behaviour matches is stashed instead of being
    /// logged as unhandled; the switch from DipModel to Ready replays them.
    /// </summary>
    protected override void Unhandled(object message)
    {
        Stash.Stash();
    }


    /// <summary>
    /// Subscribes to the drive and lazy-repository topics before asking for the model, so drive
    /// events that arrive early are stashed rather than missed.
    /// </summary>
    protected override void PreStart()
    {
        _log.Debug("Started.");

        _topicsSubscribe.ForEach(topic => _eventStream.Subscribe(Self, topic));

        // Blocks until the required DIVAR IP actor is resolved, then sends the details query with
        // Self as sender so the reply reaches DipModel.
        _divarIpActor.GetAsync().GetAwaiter().GetResult().Tell(GetDivarIPDetailsQuery.Instance, Self);

        base.PreStart();
    }

    /// <summary>
    /// Undoes PreStart's subscriptions and disposes every file-system watcher still registered, so
    /// no watcher callback fires after the actor is gone.
    /// </summary>
    protected override void PostStop()
    {
        _log.Debug("Stopped.");

        _topicsSubscribe.ForEach(topic => _eventStream.Unsubscribe(Self, topic));
        foreach (var fileSystemWatcher in _filesSystemWatcher.Values)
        {
            fileSystemWatcher.Dispose();
        }
        _filesSystemWatcher.Clear();

        base.PostStop();
    }

    #endregion

    #region Internal message handlers

    /// <summary>
    /// Waits for the model reply; everything else falls through to Unhandled and is stashed until
    /// this behaviour ends.
    /// </summary>
    private void DipModel()
    {
        // A 20 second receive timeout bounds the wait; it is cleared in both handlers so it cannot
        // fire again while in Ready.
        SetReceiveTimeout(TimeSpan.FromSeconds(20));

        Receive<DivarIPDetailsObtainedEvent>(msg =>
        {
            SetReceiveTimeout(null);

            // Keeps only the first six characters of the SKU. For example, "ABCDEFGH" becomes
            // "ABCDEF". A null SKU leaves the model null, and a SKU shorter than six characters
            // is kept whole.
            _dipModel = msg.SKU?[0..Math.Min(6, msg.SKU.Length)];

            _log.Debug("DIP model: " + _dipModel);

            Become(Ready);

            Stash.UnstashAll();
        });

        // On timeout the actor proceeds with a null model, so the compatibility check later builds
        // "mode:" with nothing after the colon.
        Receive<ReceiveTimeout>(receiveTimeout =>
        {
            _log.Error("Error obtaning dip model: timeout.");

            SetReceiveTimeout(null);

            Become(Ready);

            Stash.UnstashAll();
        });
    }

    /// <summary>
    /// Main behaviour: handles drive and repository events, package discovery and loss, validation
    /// results and requests for the available packages.
    /// </summary>
    private void Ready()
    {
        // Raised after a watcher sees a deletion; any known package whose directory or description
        // file no longer exists is sent back to the actor as lost, so removal happens in a later
        // message and not while _packages is being enumerated.
        Receive<CheckDeletedPackagesCommand>(_ =>
        {
            _packages
            .Where(package => !_fileSystem.Directory.Exists(package.PackageDirectory) || !_fileSystem.Path.Exists(package.PackageDescriptionSummaryPath))
            .ForEach(removedOperationMode => Self.Tell(removedOperationMode.ToArtifactLostEvent()));
        });

        // Only packages already marked Valid by a successful validation are announced; packages
        // still waiting for validation are left out.
        Receive<CollectAvailablePackagesCommand>(collectAvailablePackages =>
        {
            _log.Debug("CollectAvailablePackagesCommand - Packages requested");

            _packages
                .Where(package => package.Valid)
                .ForEach(package =>
                {
                    _notifyActor.Tell(package.ToPackageAvailableEvent());
                });
        });

        #region Receive DriveScannerActor
        // For each new drive: register a repository keyed by the drive name, start a recursive
        // watcher on it, then scan it once for existing description files.
        Receive<DrivesFoundEvent>(drivesFound =>
        {
            _log.Debug($"{nameof(DrivesFoundEvent)} - {drivesFound.DrivesInfoPriority.Count} Drives found");

            drivesFound.DrivesInfoPriority.ForEach(driveInfoPriority =>
            {

                var packagesRepository = PackagesRepository.Create(driveInfoPriority.DriveInfo.Name, driveInfoPriority.Priority);
                if (packagesRepository is null)
                {
                    return;
                }

                // If a repository for this drive is already registered the drive is skipped
                // entirely, so a repeated found event creates no second watcher or second scan.
                if (!_packagesRepository.TryAdd(packagesRepository.Directory, packagesRepository))
                {
                    return;
                }

                // Watches the whole drive recursively; the filter covers name, attribute, size,
                // time and security changes, but only the Created and Deleted events are handled
                // below.
                var fileSystemWatcher = new FileSystemWatcher(driveInfoPriority.DriveInfo.Name)
                {
                    EnableRaisingEvents = true,
                    IncludeSubdirectories = true,
                    NotifyFilter = NotifyFilters.FileName
                        | NotifyFilters.DirectoryName
                        | NotifyFilters.Attributes
                        | NotifyFilters.Size
                        | NotifyFilters.LastWrite
                        | NotifyFilters.LastAccess
                        | NotifyFilters.CreationTime
                        | NotifyFilters.Security,
                };

                // Self is read through the actor context, which exists only while a message is
                // being handled; the watcher callbacks run on other threads, so they use this
                // copy.
                var self = Self;

                // Runs on a watcher thread. A created directory is searched recursively for
                // description files; a created file counts when its path contains the configured
                // file name, ignoring case. Each file is sent to the actor with Ask and the whole
                // pass is retried with backoff while any file fails.
                fileSystemWatcher.Created += async (sender, args) =>
                {
                    // Counts down per failing pass. With MaximumRetryAttempts of 3, three failing
                    // passes take it to 2, 1 and 0, each followed by a backoff delay, and the loop
                    // ends after the third; a pass without errors sets it to 0 at once.
                    int retryAttempt = _packageDescriptionOptions.MaximumRetryAttempts;
                    do
                    {
                        var hasError = false;
                        try
                        {
                            string[] packagesDirectories = [];
                            if (_fileSystem.Directory.Exists(args.FullPath))
                            {
                                packagesDirectories = _fileSystem.Directory.GetFiles(args.FullPath, _packageDescriptionOptions.Filename, SearchOption.AllDirectories);
                            }
                            else if (_fileSystem.File.Exists(args.FullPath) && args.FullPath.Contains(_packageDescriptionOptions.Filename, StringComparison.InvariantCultureIgnoreCase))
                            {
                                packagesDirectories = [args.FullPath];
                            }

                            await foreach (var packagesFile in SelreDor.UI.CrossCutting.Extensions.EnumerableExtensions.ToAsyncEnumerable(packagesDirectories))
                            {
                                // A path the scanner options reject returns from the whole
                                // handler, so later files in this pass and any further retries are
                                // dropped.
                                if (_scannerOptions.IsInvalidPath(packagesFile))
                                {
                                    return;
                                }

                                var fileInfo = _fileSystem.Path.FileSystem.FileInfo.New(packagesFile);

                                // The reply from the ArtifactFoundEvent handler is a string: empty
                                // means the package was accepted, and anything else is the error
                                // text. Any file with an error has the pass retried.
                                hasError |= await self
                                       .Ask<string>(PackageEntity
                                       .Create(_fileSystem, fileInfo, packagesRepository)
                                       .ToArtifactFoundEvent())
                                       .ContinueWith(resultTask =>
                                       {
                                           // If the Ask failed, reading Result throws here, which
                                           // faults the awaited task and lands in the catch below
                                           // as an error for this pass.
                                           var result = resultTask.Result;
                                           if (!string.IsNullOrEmpty(result))
                                           {
                                               _log.Error($"{nameof(ArtifactFoundEvent)} - " + result);
                                               return true;
                                           }
                                           return false;
                                       });
                            }
                        }
                        catch
                        {
                            hasError = true;
                        }

                        // The backoff time is taken for the already decremented count, so the
                        // delay can change from one attempt to the next.
                        if (hasError)
                        {
                            retryAttempt--;
                            await Task.Delay(_packageDescriptionOptions.GetBackoffTimeInMilliseconds(retryAttempt));
                        }
                        else
                        {
                            retryAttempt = 0;
                        }
                    } while (!retryAttempt.Equals(0));
                };

                // Deletions are not matched to packages here; the actor checks all known packages
                // against the file system instead.
                fileSystemWatcher.Deleted += (sender, args) =>
                {
                    self.Tell(CheckDeletedPackagesCommand.Instance);
                };

                // Stored under the drive name so DrivesLostEvent and PostStop can find and dispose
                // it.
                _ = _filesSystemWatcher.TryAdd(driveInfoPriority.DriveInfo.Name, fileSystemWatcher);

                // Initial scan of files already on the drive; here the actor tells itself without
                // waiting, so no retry happens for these files.
                _fileScanningService
                    .ScanFiles(_packageDescriptionOptions.Filename, _fileSystem.DirectoryInfo.New(driveInfoPriority.DriveInfo.Name))
                    .ForEach(fileInfo =>
                    {
                        Self.Tell(PackageEntity.Create(_fileSystem, fileInfo, packagesRepository).ToArtifactFoundEvent());
                    });
            });
        });

        // Only drives that have a registered watcher are handled; for each, the watcher is
        // disposed and every package in the drive's repository is sent back as lost before the
        // repository entry is removed.
        Receive<DrivesLostEvent>(drivesLost =>
        {
            _log.Debug($"{nameof(DrivesFoundEvent)} - {drivesLost.DrivesInfoPriority.Count} Drives lost");

            drivesLost.DrivesInfoPriority.ForEach(driveInfoPriority =>
            {
                if (!_filesSystemWatcher.TryGetValue(driveInfoPriority.DriveInfo.Name, out var fileSystemWatcher))
                {
                    return;
                }

                fileSystemWatcher.Dispose();
                _ = _filesSystemWatcher.Remove(driveInfoPriority.DriveInfo.Name);

                // The repository was registered under the same drive name as the watcher, so the
                // lookup finds it; the lost events are processed after this handler, so the set is
                // not changed while it is enumerated.
                _packagesRepository[driveInfoPriority.DriveInfo.Name]
                .Packages
                .ForEach(operationMode => Self.Tell(operationMode.ToArtifactLostEvent()));

                _ = _packagesRepository.Remove(driveInfoPriority.DriveInfo.Name);
            });
        });
        #endregion

        #region Receive PackageDescriptionValidatorActor
        // A failed validation drops the package from both its repository and the actor's set, so
        // it can be found again later as a new artifact.
        Receive<PackageDescriptionValidatorActor.PackageValidatedEvent>(packageValidated => !packageValidated.Success, packageValidated =>
        {
            _log.Error($"{nameof(PackageDescriptionValidatorActor.PackageValidatedEvent)} - Package Description Invalid: {packageValidated.Package.PackageDescriptionSummaryPath}, Cause: {packageValidated.Error.Message}");

            _ = packageValidated.Package.RemoveFromRepository();
            _ = _packages.Remove(packageValidated.Package);
        });

        // A successful validation stops the validator child, which was created for this one
        // package, then checks compatibility before marking the package Valid.
        Receive<PackageDescriptionValidatorActor.PackageValidatedEvent>(packageValidated => packageValidated.Success, packageValidated =>
        {
            _log.Debug("PackageValidatedEvent - Package Description Valid: " + packageValidated.Package.PackageDescriptionSummaryPath);

            Context.Stop(Sender);

            // Unless the package name is in the skip list (exact, case-sensitive match), one of
            // its software module types must equal the operation mode name or "mode:model",
            // ignoring case. With mode "Server" and model "ABCDEF" the candidates are "Server" and
            // "Server:ABCDEF".
            var operationMode = _operationModeService.GetOperationMode().Name;

            // Validate Package Compatibility
            if (!packageValidated.Package.SkipSoftwareModuleTypesValidation(_packageDescriptionOptions.SkipSoftwareModuleTypesValidation) &&
                !packageValidated.Package.VerifyPackageCompatible([operationMode, $"{operationMode}:" + _dipModel]))
            {
                _log.Debug($"Package {packageValidated.Package.GetNameVersion()} is not compatible with [{operationMode}, {operationMode}:{_dipModel}]");

                _ = packageValidated.Package.RemoveFromRepository();
                _ = _packages.Remove(packageValidated.Package);
                return;
            }

            // Works on the instance stored in _packages, found by description path, and skips it
            // when missing or already Valid, so each package is announced at most once.
            if (!_packages.TryGetValue(packageValidated.Package, out var package) || package.Valid)
            {
                return;
            }

            _ = package.SetValid();

            _notifyActor.Tell(package.ToPackageAvailableEvent());
        });
        #endregion

        #region Receive AutoUpdater
        // Only repositories whose artifact type is Packages are handled; the repository is
        // registered if new and its description files are scanned and sent to the actor as found
        // artifacts.
        Receive<LazyRepositoryAvailableEvent>(lazyRepositoryNotAvailable =>
            AutoUpdateOptions.ArtifactType.Packages.Equals(lazyRepositoryNotAvailable.ArtifactType), lazyRepositoryAvailable =>
            {
                _log.Debug($"{nameof(lazyRepositoryAvailable)} - " + lazyRepositoryAvailable.Path);

                var packagesRepository = lazyRepositoryAvailable.ToPackagesRepository();
                if (packagesRepository is not null)
                {
                    _ = _packagesRepository.TryAdd(packagesRepository.Directory, packagesRepository);

                    _fileScanningService
                        .ScanFiles(_packageDescriptionOptions.Filename, _fileSystem.DirectoryInfo.New(lazyRepositoryAvailable.Path))
                        .ForEach(fileInfo =>
                        {
                            // Builds the package from the lazy repository event with the file's
                            // directory, then loads the description bytes so the found-event check
                            // on file content can pass.
                            Self.Tell(lazyRepositoryAvailable
                                .ToRepositoryPackge(packagesRepository, fileInfo.Directory.FullName)
                                .SetPackageDescriptionSummaryPath(fileInfo.FullName)
                                .SetFileContent(_fileSystem)
                                .ToArtifactFoundEvent());
                        });
                }
            });

        // The repository must have been registered under this path; the Dictionary indexer throws
        // KeyNotFoundException otherwise. Its packages are sent back as lost before the entry is
        // removed.
        Receive<LazyRepositoryNotAvailableEvent>(lazyRepositoryNotAvailable =>
            AutoUpdateOptions.ArtifactType.Packages.Equals(lazyRepositoryNotAvailable.ArtifactType), lazyRepositoryNotAvailable =>
            {
                _log.Debug($"{nameof(lazyRepositoryNotAvailable)} - " + lazyRepositoryNotAvailable.Path);

                _packagesRepository[lazyRepositoryNotAvailable.Path]
                .Packages
                .ForEach(operationMode => 
                Self.Tell(operationMode.ToArtifactLostEvent()));

                _ = _packagesRepository.Remove(lazyRepositoryNotAvailable.Path);
            });
        #endregion

        #region Receive ArtifactFoundEvent
        // Parses and checks one description file and always replies to the sender with a string:
        // empty when the package was accepted, the exception message otherwise. The watcher retry
        // loop relies on this reply.
        Receive<ArtifactFoundEvent>(artifactFound =>
        {
            _log.Debug("Package " + artifactFound.Package.PackageDescriptionSummaryPath + " found");

            string errorMessage;
            try
            {
                // The description comes from the loaded file bytes; a missing or unparsable
                // description yields null and is turned into an error reply.
                var packageDescriptionSummary = _packageDescriptionService.ParsePackageDescriptionValues(artifactFound.Package.GetFileContentText())
                    ?? throw new Exception("Package Description not found in " + artifactFound.Package.PackageDescriptionSummaryPath);

                #region Concrete Package
                // The summary must be set before the EULA and legacy dependencies, because both
                // read it, and before ValidatePackage, which reads the metadata and EULA names
                // from it.
                var package = artifactFound.Package
                                .SetPackageDescriptionSummary(packageDescriptionSummary)
                                .SetEulaContent(_fileSystem);
                package.AddLegacyDependencies(_packageDescriptionOptions.LegacyDependencies?.ToDictionary());

                // On success ValidatePackage sets errorMessage to an empty string, which is what
                // reaches the sender as the accepted reply.
                if(!artifactFound.Package.ValidatePackage(_fileSystem, out errorMessage))
                {
                    throw new Exception(errorMessage);
                }

                // The package joins its repository in any case, but only a package new to
                // _packages, compared by description path, gets a validator child, so
                // rediscovering a file does not validate it twice.
                if (_packages.Add(artifactFound.Package.AddInRepository()))
                {
                    _actorFactory.CreateActor("PackageDescriptionValidatorActor", Context).Tell(artifactFound.Package.ToValidateOperationModeCommand());
                }
                #endregion
            }
            catch (Exception exception)
            {
                errorMessage = exception.Message;
            }

            Sender.Tell(errorMessage);
        });

        // Removes the package from its repository and from the actor's set; the unavailable notice
        // is sent only when the set actually held it.
        Receive<ArtifactLostEvent>(artifactLost =>
        {
            _log.Debug("Package " + artifactLost.Package.PackageDescriptionSummaryPath + " got unavailable due to file not found");

            if (_packages.Remove(artifactLost.Package.RemoveFromRepository()))
            {
                _notifyActor.Tell(artifactLost.Package.ToPackageUnavailableEvent());
            }
        });
        #endregion
    }

    #endregion

    #region Internal Messages
    /// <summary>
    /// RequesterId is carried with the request; the parameterless Create gives it a new Guid.
    /// </summary>
    public sealed record CollectAvailablePackagesCommand(Guid RequesterId)
    {
        public static CollectAvailablePackagesCommand Create() => new(Guid.NewGuid());

        public static CollectAvailablePackagesCommand Create(Guid RequesterId) => new(RequesterId);
    }

    /// <summary>
    /// Private singleton sent only by this actor to itself when a watcher reports a deletion.
    /// </summary>
    private sealed record CheckDeletedPackagesCommand
    {
        public static readonly CheckDeletedPackagesCommand Instance = new();
    }

    public sealed record ArtifactFoundEvent(PackageEntity Package)
    {
        public static ArtifactFoundEvent Create(PackageEntity package) => new(package);
    }

    public sealed record ArtifactLostEvent(PackageEntity Package)
    {
        public static ArtifactLostEvent Create(PackageEntity package) => new(package);
    }

    /// <summary>
    /// Shared base of the available and unavailable notices, which both carry the package.
    /// </summary>
    public abstract record PackageEvent(PackageEntity Package)
    {
        public PackageInstaller ToPackageInstaller()
        {
            // Needs a parsed description and a repository; without either the installer cannot be
            // built and an ArgumentException is thrown.
            if (Package.VerifyOperationModeDescription() is not PackageDescriptionSummary packageDescriptionSummary || Package.VerifyPackagesRepository() is not PackagesRepository packagesRepository)
            {
                throw new ArgumentException("Invalid structure");
            }

            return PackageInstaller.Create(
                packageDescriptionSummary.PackageItem.Name,
                packageDescriptionSummary.SoftwareComponent.Name,
                packageDescriptionSummary.PackageItem.Version,
                packageDescriptionSummary.SoftwareComponent.MetadataFilename,
                packageDescriptionSummary.SoftwareComponent.Timeout,
                Package.PackageDescriptionSummaryPath,
                Package.PackageDirectory,
                Package.GetEulaContentText(),
                Package.GetDependencies(),
                Package.RemoteUrl,
                packagesRepository.Priority
                );
        }
    }

    public sealed record PackageAvailableEvent(PackageEntity Package) : PackageEvent(Package)
    {
        public static PackageAvailableEvent Create(PackageEntity package) => new(package);
    }


    public sealed record PackageUnavailableEvent(PackageEntity Package) : PackageEvent(Package)
    {
        public static PackageUnavailableEvent Create(PackageEntity package) => new(package);
    }
    #endregion

    #region Entities
    /// <summary>
    /// Mutable package state filled in step by step through setters that return the same instance.
    /// Identity is the description file path compared ignoring case, so hash sets treat two
    /// entities for the same file as one; that path must be set before an entity goes into a set.
    /// </summary>
    public sealed class PackageEntity : IEquatable<PackageEntity>
    {
        public PackageDescriptionSummary? PackageDescriptionSummary { get; private set; }

        public string? PackageDescriptionSummaryPath { get; private set; }

        public PackagesRepository PackagesRepository { get; private set; }

        public string? PackageDirectory { get; private set; }

        public string RemoteUrl { get; private set; }

        public byte[] FileContent { get; private set; }

        public byte[] EulaContent { get; private set; }

        /// <summary>
        /// Starts empty; legacy dependencies from the options can be added to it.
        /// </summary>
        public Dictionary<string, Dependency> Dependencies { get; private set; } = [];

        public bool LazyLoad { get; private set; }

        /// <summary>
        /// Set only after validation and the compatibility check succeed;
        /// CollectAvailablePackagesCommand announces only these packages.
        /// </summary>
        public bool Valid { get; private set; }

        public string GetNameVersion() => PackageDescriptionSummary!.SoftwareComponent.Name + ":" + PackageDescriptionSummary!.PackageItem.Version;

        /// <summary>
        /// With no file content loaded the text is empty, which the ArtifactFoundEvent handler
        /// treats as a missing description.
        /// </summary>
        public string GetFileContentText() => FileContent is not null ? Encoding.UTF8.GetString(FileContent) : string.Empty;
        public string GetEulaContentText() => EulaContent is not null ? Encoding.UTF8.GetString(EulaContent) : string.Empty;

        /// <summary>
        /// Joins the entity's own dependencies with those of the description and, for a key found
        /// in both, keeps the description's value because it comes last. Own {A: x} and description
        /// {A: y, B: z} give {A: y, B: z}.
        /// </summary>
        public Dictionary<string, Dependency> GetDependencies() => Dependencies
            .Concat(PackageDescriptionSummary!.Dependencies)
            .GroupBy(x => x.Key)
            .ToDictionary(x => x.Key, x => x.Last().Value);
        public PackageEntity SetPackageDescriptionSummary(PackageDescriptionSummary packageDescriptionSummary)
        {
            PackageDescriptionSummary = packageDescriptionSummary;
            return this;
        }

        public PackageEntity SetPackageDescriptionSummaryPath(string packageDescriptionSummaryPath)
        {
            PackageDescriptionSummaryPath = packageDescriptionSummaryPath;
            return this;
        }

        public PackageEntity SetPackageDirectory(string packageDirectory)
        {
            PackageDirectory = packageDirectory;
            return this;
        }

        public PackageEntity SetPackagesRepository(PackagesRepository packagesRepository)
        {
            PackagesRepository = packagesRepository;
            return this;
        }

        /// <summary>
        /// Loads the description bytes only when a path is set and exists; otherwise FileContent
        /// stays unset and ToArtifactFoundEvent later throws.
        /// </summary>
        public PackageEntity SetFileContent(IFileSystem fileSystem)
        {
            if (string.IsNullOrEmpty(PackageDescriptionSummaryPath))
            {
                return this;
            }

            if (!fileSystem.Path.Exists(PackageDescriptionSummaryPath))
            {
                return this;
            }

            byte[] fileContent = fileSystem.File.ReadAllBytes(PackageDescriptionSummaryPath);

            if (fileContent is not null)
            {
                FileContent = fileContent;
            }

            return this;
        }

        /// <summary>
        /// Does nothing when the description names no EULA file or when the combined path is a
        /// directory; otherwise the whole file is read into EulaContent.
        /// </summary>
        public PackageEntity SetEulaContent(IFileSystem fileSystem)
        {
            if (string.IsNullOrEmpty(PackageDescriptionSummary?.SoftwareComponent?.EULAFile))
            {
                return this;
            }

            var eulaFile = fileSystem.Path.Combine(PackageDirectory, PackageDescriptionSummary!.SoftwareComponent.EULAFile);
            if (eulaFile is null)
            {
                return this;
            }

            if (fileSystem.Directory.Exists(eulaFile))
            {
                return this;
            }

            byte[] fileContent = fileSystem!.File.ReadAllBytes(eulaFile);

            if (fileContent is not null)
            {
                EulaContent = fileContent;
            }

            return this;
        }

        public PackageEntity SetRemoteUrl(string remoteUrl)
        {
            RemoteUrl = remoteUrl;
            return this;
        }

        public PackageEntity SetLazyLoad(bool lazyLoad = true)
        {
            LazyLoad = lazyLoad;
            return this;
        }

        public PackageEntity SetValid(bool valid = true)
        {
            Valid = valid;
            return this;
        }

        /// <summary>
        /// Applies the legacy entry stored under "name:version" to the dependencies; the
        /// description summary must be set. A non-empty map without such an entry leaves the
        /// dependencies unchanged, and a null or empty map does nothing.
        /// </summary>
        public PackageEntity AddLegacyDependencies(IDictionary<string, LegacyDependency> legacyDependencies)
        {
            LegacyDependency? legacyDependency = null;
            // legacyDependency stays null when the map is null or empty, so the loops below skip
            // it.
            if (legacyDependencies is not null && legacyDependencies.Count != 0 && !legacyDependencies.TryGetValue(GetNameVersion(), out legacyDependency))
            {
                return this;
            }

            // Existing dependencies with a matching legacy entry take its minimum and maximum
            // versions, and the entry is removed from the legacy list so the Add loop below does
            // not hit an existing key. Own {A} with legacy {A: 1-2, B: 3-4} gives A limited to 1-2
            // and B added.
            if (Dependencies is not null && Dependencies.Count != 0)
            {
                foreach (var dependency in Dependencies)
                {
                    if (legacyDependency is not null && legacyDependency.Dependencies.TryGetValue(dependency.Key, out var legacyDependencyDetails))
                    {
                        dependency.Value.MinimumVersion = legacyDependencyDetails.MinimumVersion;
                        dependency.Value.MaximumVersion = legacyDependencyDetails.MaximumVersion;

                        _ = legacyDependency.Dependencies.Remove(dependency.Key);
                    }
                }
            }

            // Whatever the legacy entry still holds are dependencies the package did not declare,
            // and they are added as new ones.
            if (legacyDependency is not null)
            {
                foreach (var dependency in legacyDependency.Dependencies)
                {
                    Dependencies.Add(dependency.Key, dependency.Value);
                }
            }

            return this;
        }

        /// <summary>
        /// Registers the package in the repository it was created with; the repository's set
        /// ignores a package with the same description path.
        /// </summary>
        public PackageEntity AddInRepository()
        {
            PackagesRepository.AddOperationMode(this);
            return this;
        }

        public PackageEntity RemoveFromRepository()
        {
            PackagesRepository.RemoveOperationMode(this);
            return this;
        }

        public static PackageEntity Create() => new();
        /// <summary>
        /// Builds an entity for a description file found on disk: the file's path and directory,
        /// the repository, and the file's bytes if readable.
        /// </summary>
        public static PackageEntity Create(IFileSystem fileSystem, IFileInfo fileInfo, PackagesRepository packagesRepository)
            => Create().SetPackageDescriptionSummaryPath(fileInfo.FullName)
                        .SetPackagesRepository(packagesRepository)
                        .SetPackageDirectory(fileInfo.DirectoryName!)
                        .SetFileContent(fileSystem);

        /// <summary>
        /// True only when the description lists at least one software module type and one of them
        /// is in the given list, ignoring case.
        /// </summary>
        public bool ValidatePackageCompatible(string[] module)
            => PackageDescriptionSummary!.SoftwareModuleTypes.Length > 0 && PackageDescriptionSummary!.SoftwareModuleTypes.Any(softwareModuleType => module.Contains(softwareModuleType, StringComparer.InvariantCultureIgnoreCase));

        public PackageDescriptionValidatorActor.ValidatePackageCommand ToValidateOperationModeCommand()
            => PackageDescriptionValidatorActor.ValidatePackageCommand.Create(VerifyTransformation());

        public PackageAvailableEvent ToPackageAvailableEvent()
            => PackageAvailableEvent.Create(VerifyTransformation());

        public PackageUnavailableEvent ToPackageUnavailableEvent()
            => PackageUnavailableEvent.Create(VerifyTransformation());

        /// <summary>
        /// A found artifact has not been parsed yet, so it is checked for loaded file content
        /// instead of a description; the other conversions require the parsed description and all
        /// need a repository.
        /// </summary>
        public ArtifactFoundEvent ToArtifactFoundEvent()
            => ArtifactFoundEvent.Create(VerifyTransformation(false));

        public ArtifactLostEvent ToArtifactLostEvent()
            => ArtifactLostEvent.Create(VerifyTransformation());

        /// <summary>
        /// Checks that the metadata file named in the description exists in the package directory
        /// and, when a EULA file is named, that it exists too; the first missing file sets the
        /// error text and returns false.
        /// </summary>
        public bool ValidatePackage(IFileSystem fileSystem, out string errorMessage)
        {
            errorMessage = string.Empty;

            if (!fileSystem.File.Exists(fileSystem.Path.Combine(PackageDirectory, PackageDescriptionSummary.SoftwareComponent.MetadataFilename)))
            {
                errorMessage = $"Package {PackageDescriptionSummary.SoftwareComponent.Name} is not valid. " 
                + "\r\n                    " +
                $"Metadata file {PackageDescriptionSummary.SoftwareComponent.MetadataFilename} not found.";
                return false;
            }

            // A blank EULA name means the package has no EULA and this check is skipped.
            if(!string.IsNullOrWhiteSpace(PackageDescriptionSummary.SoftwareComponent.EULAFile) &&
                !fileSystem.File.Exists(fileSystem.Path.Combine(PackageDirectory, PackageDescriptionSummary.SoftwareComponent.EULAFile)))
            {
                errorMessage = $"Package {PackageDescriptionSummary.SoftwareComponent.Name} is not valid. "
                + "\r\n                    " +
                $"EULA file {PackageDescriptionSummary.SoftwareComponent.EULAFile} not found.";
                return false;
            }

            return true;

        }

        #region Verify
        /// <summary>
        /// Throws ArgumentNullException when a required part is missing and returns the same entity
        /// otherwise, which lets the conversion methods use it inline.
        /// </summary>
        public PackageEntity VerifyTransformation(bool packageDescriptionSummaryConcrete = true)
        {
            if (packageDescriptionSummaryConcrete)
            {
                _ = VerifyOperationModeDescription();
            }
            else
            {
                _ = VerifyFileContent();
            }

            _ = VerifyPackagesRepository();

            return this;
        }

        public PackageDescriptionSummary VerifyOperationModeDescription()
               => PackageDescriptionSummary is not null ? PackageDescriptionSummary : throw new ArgumentNullException(nameof(PackageDescriptionSummary));

        public PackageDescriptionSummary VerifyFileContent()
               => FileContent is not null ? PackageDescriptionSummary : throw new ArgumentNullException(nameof(FileContent));

        public PackagesRepository VerifyPackagesRepository()
               => PackagesRepository is not null ? PackagesRepository : throw new ArgumentNullException(nameof(PackagesRepository));

        /// <summary>
        /// Returns true as soon as one of the given modules equals a listed software module type,
        /// ignoring case. Modules ["Server", "Server:ABCDEF"] with types ["server:abcdef"] match on
        /// the second; a package with no types never matches.
        /// </summary>
        public bool VerifyPackageCompatible(string[] modules)
        {
            var compatible = false;

            foreach (var module in modules)
            {
                if (PackageDescriptionSummary!.SoftwareModuleTypes.Length is 0)
                {
                    compatible = false;
                }

                compatible = PackageDescriptionSummary!
                    .SoftwareModuleTypes
                    .Any(softwareModuleType => softwareModuleType.Equals(module, StringComparison.InvariantCultureIgnoreCase));

                if (compatible)
                {
                    break;
                }
            }

            return compatible;
        }

        /// <summary>
        /// Uses the default string comparison, so the package name must match a skip entry exactly,
        /// including case.
        /// </summary>
        public bool SkipSoftwareModuleTypesValidation(string[] packagesToSkip)
           => packagesToSkip.Contains(PackageDescriptionSummary!.PackageItem.Name);

        #endregion
        /// <summary>
        /// Two entities are equal when their description paths match ignoring case; this path must
        /// be set, because it is dereferenced without a null check.
        /// </summary>
        public bool Equals(PackageEntity? other)
            => other is not null && PackageDescriptionSummaryPath!.Equals(other.PackageDescriptionSummaryPath, StringComparison.InvariantCultureIgnoreCase);

        public bool Equals(string? other)
         => GetNameVersion().Equals(other, StringComparison.InvariantCultureIgnoreCase);

        /// <summary>
        /// Hashes the path with the same case-insensitive rule as Equals, so equal entities land in
        /// the same bucket of a HashSet.
        /// </summary>
        public override int GetHashCode()
        {
            return PackageDescriptionSummaryPath!.GetHashCode(StringComparison.InvariantCultureIgnoreCase);
        }
    }

    /// <summary>
    /// Groups packages found under one directory, such as a drive root or a lazy repository path;
    /// its priority is passed on to the package installer.
    /// </summary>
    public sealed class PackagesRepository
    {
        public PackagesRepository(string directory, int priority)
        {
            Directory = directory;
            Packages = new HashSet<PackageEntity>();
            Priority = priority;
        }

        public string Directory { get; }

        public int Priority { get; }

        /// <summary>
        /// Same identity rule as the actor's set: one entry per description path.
        /// </summary>
        public HashSet<PackageEntity> Packages { get; }

        public void AddOperationMode(PackageEntity package)
        {
            _ = Packages.Add(package);
        }

        public void RemoveOperationMode(PackageEntity package)
        {
            _ = Packages.Remove(package);
        }

        public static PackagesRepository Create(string directory, int priority) => new(directory, priority);
    }
    #endregion

    #region Fields

    private readonly PackageDescriptionOptions _packageDescriptionOptions;

    private readonly ScannerOptions _scannerOptions;

    private readonly ISelreDorUIAkkaActorFactory _actorFactory;

    private readonly IActorRef _notifyActor;

    private readonly IFileScanningService _fileScanningService;

    private readonly IOperationModeService _operationModeService;

    private readonly IPackageDescriptionService _packageDescriptionService;

    private readonly IFileSystem _fileSystem;

    private readonly IRequiredActor<IDivarIPInformationActor> _divarIpActor;

    private readonly EventStream _eventStream;

    private readonly ILoggingAdapter _log;

    /// <summary>
    /// Only the first six characters of the SKU, or null when the SKU was null or the wait timed
    /// out.
    /// </summary>
    private string _dipModel;


    /// <summary>
    /// Event-stream topics subscribed in PreStart and unsubscribed in PostStop.
    /// </summary>
    private readonly Type[] _topicsSubscribe = [DriveScannerActor.DrivesFoundEvent.TOPIC,
        DriveScannerActor.DrivesLostEvent.TOPIC,
            LazyRepositoryAvailableEvent.TOPIC,
            LazyRepositoryNotAvailableEvent.TOPIC];

    /// <summary>
    /// Every package accepted by ArtifactFoundEvent, one per description path, whether or not it is
    /// Valid yet.
    /// </summary>
    private readonly HashSet<PackageEntity> _packages = [];

    /// <summary>
    /// Repositories keyed by directory: drive names for drives, the event path for lazy
    /// repositories.
    /// </summary>
    private readonly Dictionary<string, PackagesRepository> _packagesRepository = [];

    /// <summary>
    /// One watcher per drive name, disposed when the drive is lost or the actor stops.
    /// </summary>
    private readonly Dictionary<string, FileSystemWatcher> _filesSystemWatcher = [];
    #endregion
}
