/*
 * Tracks operation-mode description files on attached drives and on lazily provided repositories,
 * and tells a notification actor which modes are available and which are gone. Drive and
 * repository events from the event stream create one OperationModesRepository per location; for
 * drives it also starts a recursive FileSystemWatcher, then scans for description files. Each file
 * becomes an OperationModeEntity, wrapped in an ArtifactFoundEvent sent to this actor. The
 * ArtifactFoundEvent handler parses and checks the description, stores the entity in the shared
 * set and in its repository, and hands it to a validator actor; a successful result marks it valid
 * and announces it. Lost drives, lost repositories and watcher deletions send ArtifactLostEvent,
 * which removes the entity and announces it as unavailable.
 */
using Akka.Actor;
using Akka.Event;
using Akka.Util.Internal;
using Ixdalin.SelreDor.SDK;
using static SelreDor.UI.Akka.DTOs;
using Microsoft.Extensions.Options;
using SelreDor.UI.Akka.Configurations;
using SelreDor.UI.Akka.Features.AutoUpdate.Actors;
using SelreDor.UI.Akka.Features.DrivesScanning.Actors;
using SelreDor.UI.Akka.Features.Notification.Services.Contract;
using SelreDor.UI.Akka.Features.OperationMode.Services;
using SelreDor.UI.Akka.Services.Contract;
using SelreDor.UI.CrossCutting.Extensions;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using static SelreDor.UI.Akka.ValueObjects;
using static Akka.DependencyInjection.DependencyResolver;

namespace SelreDor.UI.Akka.Features.OperationMode.Actors;

[ExcludeFromCodeCoverage]
public sealed class OperationModeScannerActor : ReceiveActor
{
    #region Types

    /// <summary>
    /// One discovered description file and everything derived from it, built up through chained
    /// setters that each return the same instance. Identity is the description file path alone, so
    /// sets and repositories hold at most one entity per path, whatever its other state.
    /// </summary>
    public class OperationModeEntity : IEquatable<OperationModeEntity>
    {
        #region Properties

        public OperationModeDescription OperationModeDescription { get; private set; }
        public string OperationModeDescriptionPath { get; private set; }
        public OperationModesRepository OperationModesRepository { get; private set; }
        public string OperationModeRootDirectory { get; private set; }
        public string OperationModeDirectory { get; private set; }
        public string RemoteUrl { get; private set; }
        /// <summary>
        /// Raw bytes of the description file, read by SetFileContent; stays null when the path is
        /// empty or missing, which makes GetFileContentText return an empty string.
        /// </summary>
        public byte[] FileContent { get; private set; }
        public byte[] EulaContent { get; private set; }
        /// <summary>
        /// Starts empty and is only filled by AddLegacyDependencies from the legacy dependency
        /// options.
        /// </summary>
        public Dictionary<string, Dependency> Dependencies { get; private set; } = [];
        public bool LazyLoad { get; private set; }
        /// <summary>
        /// Set only after the validator actor reports success;
        /// CollectAvailableOperationModesCommand announces only entities with this flag.
        /// </summary>
        public bool Valid { get; private set; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Builds the lookup key for legacy dependencies, e.g. name "ModeA" and version "1.2" give
        /// "ModeA:1.2". Requires OperationModeDescription to be set.
        /// </summary>
        public string GetNameVersion()
            => OperationModeDescription.Name + ":" + OperationModeDescription.Version;

        public string GetFileContentText()
            =>
                FileContent == null
                    ? string.Empty
                    : Encoding.UTF8.GetString(FileContent);

        public string GetEulaContentText()
            =>
                EulaContent == null
                    ? string.Empty
                    : Encoding.UTF8.GetString(EulaContent);

        /// <summary>
        /// Inner join on the dependency key, so the result holds only keys present both here and in
        /// the parsed description, each with the description's Dependency value. For example, {A,
        /// B} here and {B, C} in the description give just B, taken from the description.
        /// </summary>
        public Dictionary<string, Dependency> GetDependencies()
            =>
                Dependencies
                .Join(
                    OperationModeDescription.Dependencies,
                    dependencyLeft =>
                        dependencyLeft.Key,
                    dependencyRight =>
                        dependencyRight.Key,
                    (kvp, dependency) =>
                        new KeyValuePair<string, Dependency>(kvp.Key, dependency.Value)
                )
                .ToDictionary(kvp => kvp.Key, kvp => kvp.Value);

        public OperationModeEntity SetOperationModeDescription(OperationModeDescription operationModeDescription)
        {
            OperationModeDescription = operationModeDescription;
            return this;
        }

        public OperationModeEntity SetOperationModeDescriptionPath(string operationModeDescriptionPath)
        {
            OperationModeDescriptionPath = operationModeDescriptionPath;
            return this;
        }

        public OperationModeEntity SetOperationModesRepository(OperationModesRepository operationModesRepository)
        {
            OperationModesRepository = operationModesRepository;
            return this;
        }

        public OperationModeEntity SetOperationModeRootDirectory(string operationModeRootDirectory)
        {
            OperationModeRootDirectory = operationModeRootDirectory;
            return this;
        }

        public OperationModeEntity SetOperationModeDirectory(string operationModeDirectory)
        {
            OperationModeDirectory = operationModeDirectory;
            return this;
        }

        public OperationModeEntity SetRemoteUrl(string remoteUrl)
        {
            RemoteUrl = remoteUrl;
            return this;
        }

        /// <summary>
        /// Safe to call before the description is parsed, because it only needs the path. The path
        /// check returns early rather than letting ReadAllBytes throw.
        /// </summary>
        public OperationModeEntity SetFileContent(IFileSystem fileSystem)
        {
            if (string.IsNullOrEmpty(OperationModeDescriptionPath))
            {
                return this;
            }

            if (!fileSystem.Path.Exists(OperationModeDescriptionPath))
            {
                return this;
            }

            var fileContent = fileSystem.File.ReadAllBytes(OperationModeDescriptionPath);
            if (fileContent != null)
            {
                FileContent = fileContent;
            }

            return this;
        }

        /// <summary>
        /// Needs OperationModeDescription to be set first, because it reads Eula. A missing or
        /// empty Eula skips the read here; ValidateOperationMode also treats whitespace as no
        /// licence.
        /// </summary>
        public OperationModeEntity SetEulaContent(IFileSystem fileSystem)
        {
            // Null description or empty Eula means there is no licence to load, and EulaContent
            // stays null, so GetEulaContentText yields an empty string.
            if (string.IsNullOrEmpty(OperationModeDescription?.Eula))
            {
                return this;
            }

            // Null means the Eula path points outside the mode directory.
            var eulaFilePath = GetEulaFilePath(fileSystem);
            if (eulaFilePath == null)
            {
                return this;
            }

            // An Eula value naming a directory is skipped. A file that does not exist makes
            // ReadAllBytes throw, and the ArtifactFoundEvent handler turns that into its reply
            // error.
            if (fileSystem.Directory.Exists(eulaFilePath))
            {
                return this;
            }

            var eulaContent = fileSystem.File.ReadAllBytes(eulaFilePath);
            if (eulaContent != null)
            {
                EulaContent = eulaContent;
            }

            return this;
        }

        /// <summary>
        /// Resolves Eula against the mode directory and accepts it only if it stays inside that
        /// directory. With directory /d/m, "docs/eula.txt" resolves to /d/m/docs/eula.txt with
        /// relative path "docs/eula.txt" and is returned; "../x.txt" resolves to /d/x.txt with
        /// relative path "../x.txt" and gives null.
        /// </summary>
        private string GetEulaFilePath(IFileSystem fileSystem)
        {
            var directory = fileSystem.Path.GetFullPath(OperationModeDirectory);
            var eulaFilePath = fileSystem.Path.GetFullPath(fileSystem.Path.Combine(directory, OperationModeDescription.Eula));
            var relativePath = fileSystem.Path.GetRelativePath(directory, eulaFilePath);

            // GetRelativePath returns a rooted path when the two paths share no common root, such
            // as a different drive, so that case is rejected along with any leading "..".
            if (relativePath == ".." ||
                relativePath.StartsWith(".." + fileSystem.Path.DirectorySeparatorChar, StringComparison.Ordinal) ||
                relativePath.StartsWith(".." + fileSystem.Path.AltDirectorySeparatorChar, StringComparison.Ordinal) ||
                fileSystem.Path.IsPathRooted(relativePath))
            {
                return null;
            }

            return eulaFilePath;
        }

        public OperationModeEntity SetLazyLoad(bool lazyLoad = true)
        {
            LazyLoad = lazyLoad;
            return this;
        }

        public OperationModeEntity SetValid(bool valid = true)
        {
            Valid = valid;
            return this;
        }

        /// <summary>
        /// Merges the legacy entry keyed by GetNameVersion into Dependencies. A null or empty map
        /// changes nothing, and a non-empty map without this mode's key returns early. Matching
        /// keys overwrite the existing minimum and maximum versions; the rest are added. For
        /// example, Dependencies {A} and a legacy entry {A, B} update A's range and add B.
        /// </summary>
        public OperationModeEntity AddLegacyDependencies(IDictionary<string, LegacyDependency> legacyDependencies)
        {
            if (legacyDependencies is null)
            {
                return this;
            }

            Dependencies ??= [];

            LegacyDependency temp = null;
            // When the map is empty, temp stays null and both loops below do nothing.
            if ((legacyDependencies?.Count).GetValueOrDefault() > 0 && !legacyDependencies.TryGetValue(GetNameVersion(), out temp))
            {
                return this;
            }

            if ((Dependencies?.Count).GetValueOrDefault() > 0)
            {
                foreach (var dependency in Dependencies)
                {
                    if (temp != null && temp.Dependencies.TryGetValue(dependency.Key, out var tempDependency))
                    {
                        dependency.Value.MinimumVersion = tempDependency.MinimumVersion;
                        dependency.Value.MaximumVersion = tempDependency.MaximumVersion;
                        // Removing the matched key from the legacy entry keeps the Add loop below
                        // from hitting a key that is already present.
                        temp.Dependencies.Remove(dependency.Key);
                    }
                }
            }

            if (temp != null)
            {
                foreach (var tempDependency in temp.Dependencies)
                {
                    Dependencies.Add(tempDependency.Key, tempDependency.Value);
                }
            }

            return this;
        }

        public OperationModeEntity AddInRepository()
        {
            OperationModesRepository.AddOperationMode(this);
            return this;
        }

        public OperationModeEntity RemoveFromRepository()
        {
            OperationModesRepository.RemoveOperationMode(this);
            return this;
        }

        public static OperationModeEntity Create()
            => new();

        /// <summary>
        /// Derives both directories from the file's location. For /D/pkg/modeA/desc.json, the mode
        /// directory is /D/pkg/modeA and the root directory is /D/pkg, under which
        /// ValidateOperationMode looks for package folders. Throws if the file has no grandparent
        /// directory.
        /// </summary>
        public static OperationModeEntity Create(IFileSystem fileSystem, IFileInfo fileInfo, OperationModesRepository operationModesRepository)
            =>
                Create()
                .SetOperationModeDescriptionPath(fileInfo.FullName)
                .SetOperationModesRepository(operationModesRepository)
                .SetOperationModeRootDirectory(fileInfo.Directory.Parent.FullName)
                .SetOperationModeDirectory(fileInfo.DirectoryName)
                .SetFileContent(fileSystem)
                ;

        /// <summary>
        /// These converters check the required state first, so each throws ArgumentNullException
        /// rather than sending an incomplete entity.
        /// </summary>
        public OperationModeValidatorActor.ValidateOperationModeCommand ToValidateOperationModeCommand()
            =>
                OperationModeValidatorActor.ValidateOperationModeCommand
                .Create(VerifyTransformation());

        public OperationModeAvailableEvent ToOperationModeAvailableEvent()
            =>
                OperationModeAvailableEvent
                .Create(VerifyTransformation());

        public OperationModeUnavailableEvent ToOperationModeUnavailableEvent()
            =>
                OperationModeUnavailableEvent
                .Create(VerifyTransformation());

        /// <summary>
        /// Found events are built before the description is parsed, so only the raw file content
        /// and the repository are required here.
        /// </summary>
        public ArtifactFoundEvent ToArtifactFoundEvent()
            =>
                ArtifactFoundEvent
                .Create(VerifyTransformation(false));

        public ArtifactLostEvent ToArtifactLostEvent()
            =>
                ArtifactLostEvent
                .Create(VerifyTransformation());

        /// <summary>
        /// Each listed package must be a non-empty directory beside the mode directory under the
        /// root. For root /D/pkg and package "libX", /D/pkg/libX must exist and contain at least
        /// one file directly. A non-blank Eula must also resolve inside the mode directory to an
        /// existing file. Returns false at the first failure, with the message in errorMessage.
        /// </summary>
        public bool ValidateOperationMode(IFileSystem fileSystem, out string errorMessage)
        {
            errorMessage = string.Empty;

            // Throws if the description has not been parsed; the ArtifactFoundEvent handler sets
            // it before calling this.
            var packages = VerifyOperationModeDescription().VerifyPackages();

            foreach (var package in packages)
            {
                var path = fileSystem.Path.Combine(OperationModeRootDirectory, package);

                if (!fileSystem.Directory.Exists(path) ||
                    fileSystem.Directory.GetFiles(path).Length == 0
                )
                {
                    errorMessage = $"The following package directory does not exist: {path}";
                    return false;
                }
            }

            if (!string.IsNullOrWhiteSpace(OperationModeDescription.Eula) &&
                (GetEulaFilePath(fileSystem) is not string eulaFilePath || !fileSystem.File.Exists(eulaFilePath))
            )
            {
                errorMessage = $"Eula file {OperationModeDescription.Eula} not found in directory {OperationModeDirectory}";
                return false;
            }

            return true;
        }

        /// <summary>
        /// With true, the parsed description is required; with false, only FileContent is. The
        /// repository is required in both cases.
        /// </summary>
        public OperationModeEntity VerifyTransformation(bool operationModeDescriptionConcrete = true)
        {
            if (operationModeDescriptionConcrete)
            {
                VerifyOperationModeDescription();
            }
            else
            {
                VerifyFileContent();
            }

            VerifyOperationModesRepository();

            return this;
        }

        public OperationModeDescription VerifyOperationModeDescription()
        {
            if (OperationModeDescription == null)
            {
                throw new ArgumentNullException(nameof(OperationModeDescription));
            }

            return OperationModeDescription;
        }

        public OperationModeDescription VerifyFileContent()
        {
            if (FileContent == null)
            {
                throw new ArgumentNullException(nameof(FileContent));
            }

            return OperationModeDescription;
        }

        public OperationModesRepository VerifyOperationModesRepository()
        {
            if (OperationModesRepository == null)
            {
                throw new ArgumentNullException(nameof(OperationModesRepository));
            }

            return OperationModesRepository;
        }

        /// <summary>
        /// Case-insensitive path comparison, so /D/m/desc.json and /d/M/DESC.json count as the same
        /// entity. HashSet&lt;OperationModeEntity&gt; uses this through IEquatable, paired with the
        /// matching hash below. Throws if this entity's path is null.
        /// </summary>
        public bool Equals(OperationModeEntity other)
        {
            return
                other is not null &&
                OperationModeDescriptionPath.Equals(other.OperationModeDescriptionPath, StringComparison.InvariantCultureIgnoreCase);
        }

        public override int GetHashCode()
        {
            return OperationModeDescriptionPath.GetHashCode(StringComparison.InvariantCultureIgnoreCase);
        }

        #endregion Methods
    }

    /// <summary>
    /// Groups the entities found under one drive or lazy repository directory, with a priority that
    /// is copied into every OperationModeItem built from them. Its set relies on the path equality
    /// of OperationModeEntity.
    /// </summary>
    public sealed class OperationModesRepository
    {
        public OperationModesRepository(string directory, int priority)
        {
            Directory = directory;
            Priority = priority;
            OperationModes = [];
        }

        public string Directory { get; }
        public int Priority { get; }
        public HashSet<OperationModeEntity> OperationModes { get; }

        public void AddOperationMode(OperationModeEntity operationMode)
        {
            OperationModes.Add(operationMode);
        }

        public void RemoveOperationMode(OperationModeEntity operationMode)
        {
            OperationModes.Remove(operationMode);
        }

        public static OperationModesRepository Create(string directory, int priority)
            => new(directory, priority);
    }

    /// <summary>
    /// Handled by announcing every valid mode to the notification actor; the requester id plays no
    /// part in that handler.
    /// </summary>
    public sealed record CollectAvailableOperationModesCommand(Guid RequesterId)
    {
        public static CollectAvailableOperationModesCommand Create()
            =>
                new(Guid.NewGuid());

        public static CollectAvailableOperationModesCommand Create(Guid RequesterId)
            =>
                new(RequesterId);
    }

    public sealed record ArtifactFoundEvent(OperationModeEntity OperationMode)
    {
        public static ArtifactFoundEvent Create(OperationModeEntity operationMode)
            =>
                new(operationMode);
    }


    public sealed record ArtifactLostEvent(OperationModeEntity OperationMode)
    {
        public static ArtifactLostEvent Create(OperationModeEntity operationMode)
            =>
                new(operationMode);
    }

    /// <summary>
    /// Base for the events sent to the notification actor. ToOperationModeItem flattens the entity,
    /// its parsed description and its repository's priority into one item and throws if the
    /// description or repository is missing.
    /// </summary>
    public abstract record OperationModeEvent(OperationModeEntity OperationMode)
    {
        public OperationModeItem ToOperationModeItem()
        {
            if (OperationMode.VerifyOperationModeDescription() is not OperationModeDescription operationModeDescription ||
                OperationMode.VerifyOperationModesRepository() is not OperationModesRepository operationModesRepository
            )
            {
                throw new ArgumentException("Invalid structure");
            }

            return
                OperationModeItem
                .Create(
                    operationModeDescription.Name,
                    operationModeDescription.DisplayName,
                    operationModeDescription.Version,
                    operationModeDescription.Timeout,
                    operationModeDescription.DisplayTimeout,
                    operationModeDescription.FileName,
                    OperationMode.OperationModeDescriptionPath,
                    OperationMode.OperationModeRootDirectory,
                    OperationMode.OperationModeDirectory,
                    OperationMode.GetEulaContentText(),
                    operationModeDescription.Packages,
                    OperationMode.Dependencies,
                    OperationMode.RemoteUrl,
                    operationModesRepository.Priority
                );
        }
    }

    public sealed record OperationModeAvailableEvent(OperationModeEntity OperationMode) : OperationModeEvent(OperationMode)
    {
        public static OperationModeAvailableEvent Create(OperationModeEntity operationMode)
            =>
                new(operationMode);
    }

    public sealed record OperationModeUnavailableEvent(OperationModeEntity OperationMode) : OperationModeEvent(OperationMode)
    {
        public static OperationModeUnavailableEvent Create(OperationModeEntity operationMode)
            =>
                new(operationMode);
    }

    #endregion Types

    #region Constructor

    /// <summary>
    /// Creates the notification actor as a child, then installs the Ready handlers, which are the
    /// only behaviour this actor has.
    /// </summary>
    public OperationModeScannerActor(
        IOptions<OperationModeDescriptionOptions> operationModeDescriptionOptions,
        IOptions<ScannerOptions> scannerOptions,
        ISelreDorUIAkkaActorFactory actorFactory,
        INotificationActorFactory notifyActorFactory,
        IFileScanningService fileScanningService,
        IOperationModeDescriptionService operationModeDescriptionService,
        IFileSystem fileSystem
    )
    {
        _actorFactory = actorFactory;
        _notifyActor = notifyActorFactory.CreateActor("NotifyActor", Context);
        _operationModeDescriptionOptions = operationModeDescriptionOptions.Value;
        _scannerOptions = scannerOptions.Value;
        _fileScanningService = fileScanningService;
        _operationModeDescriptionService = operationModeDescriptionService;
        _fileSystem = fileSystem;
        _log = Logging.GetLogger(Context);
        _eventStream = Context.System.EventStream;

        Become(Ready);
    }

    #endregion Constructor

    #region Fields

    public const string NAME = nameof(OperationModeScannerActor);

    private readonly OperationModeDescriptionOptions _operationModeDescriptionOptions;
    private readonly ScannerOptions _scannerOptions;
    private readonly ISelreDorUIAkkaActorFactory _actorFactory;
    private readonly IActorRef _notifyActor;
    private readonly IFileScanningService _fileScanningService;
    private readonly IOperationModeDescriptionService _operationModeDescriptionService;
    private readonly IFileSystem _fileSystem;
    private readonly EventStream _eventStream;
    private readonly ILoggingAdapter _log;
    /// <summary>
    /// Drive and lazy-repository events arrive through the system event stream rather than direct
    /// messages. These types are subscribed in PreStart and unsubscribed in PostStop.
    /// </summary>
    private readonly Type[] _topicsSubscribe = [
        DriveScannerActor.DrivesFoundEvent.TOPIC,
        DriveScannerActor.DrivesLostEvent.TOPIC,
        AutoUpdater.LazyRepositoryAvailableEvent.TOPIC,
        AutoUpdater.LazyRepositoryNotAvailableEvent.TOPIC
    ];

    /// <summary>
    /// All entities accepted by the ArtifactFoundEvent handler, whether valid or still awaiting
    /// validation. The watcher's Deleted handler reads it from a watcher thread under a lock, which
    /// is why the handlers that add or remove entries also lock it.
    /// </summary>
    private readonly HashSet<OperationModeEntity> _operationModes = [];
    /// <summary>
    /// Keyed by drive name for drives, and by repository directory for lazy repositories.
    /// </summary>
    private readonly Dictionary<string, OperationModesRepository> _operationModesRepository = [];
    /// <summary>
    /// One watcher per drive name, disposed when the drive is lost or the actor stops.
    /// </summary>
    private readonly Dictionary<string, FileSystemWatcher> _filesSystemWatcher = [];

    #endregion Fields

    #region Methods

    public static Props CreateProps(
        IOptions<OperationModeDescriptionOptions> operationModeDescriptionOptions,
        IOptions<ScannerOptions> scannerOptions,
        ISelreDorUIAkkaActorFactory actorFactory,
        INotificationActorFactory notifyActorFactory,
        IFileScanningService fileScanningService,
        IOperationModeDescriptionService operationModeDescriptionService,
        IFileSystem fileSystem
    )
        =>
            Props.Create<OperationModeScannerActor>(
                operationModeDescriptionOptions,
                scannerOptions,
                actorFactory,
                notifyActorFactory,
                fileScanningService,
                operationModeDescriptionService,
                fileSystem
            );

    /// <summary>
    /// Logs at debug level and does not call the base method. Among the messages ending here are
    /// reply strings from ArtifactFoundEvent when that event was sent with Self.Tell, since the
    /// sender is then this actor.
    /// </summary>
    protected override void Unhandled(object message)
    {
        _log.Debug($"Message Unhandled - " + message.GetType().Name);
    }

    protected override void PreStart()
    {
        _log.Debug("Started.");
        _topicsSubscribe.ForEach(topic => _eventStream.Subscribe(Self, topic));
        base.PreStart();
    }

    /// <summary>
    /// Watchers are disposed here so their callbacks stop firing after the actor is gone.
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

    private void Ready()
    {
        Receive<CollectAvailableOperationModesCommand>(collectAvailableOperationModes =>
        {
            _log.Debug($"CollectAvailableOperationModesCommand - Operation Modes requested");

            // Sent to the notification actor, not back to the sender of the command.
            _operationModes
                .Where(operationMode => operationMode.Valid)
                .ForEach(operationMode => _notifyActor.Tell(operationMode.ToOperationModeAvailableEvent()));
        });

        Receive<DriveScannerActor.DrivesFoundEvent>(drivesFound =>
        {
            _log.Debug($"{nameof(DriveScannerActor.DrivesFoundEvent)} - {drivesFound.DrivesInfoPriority.Count} Drives found");

            drivesFound.DrivesInfoPriority.ForEach(driveInfoPriority =>
            {
                // Each drive gets its own repository; TryAdd below skips drives already tracked,
                // so a repeated DrivesFoundEvent neither creates a second watcher nor rescans.
                if (OperationModesRepository.Create(driveInfoPriority.DriveInfo.Name, driveInfoPriority.Priority) is not OperationModesRepository operationModesRepository)
                {
                    return;
                }

                if (!_operationModesRepository.TryAdd(operationModesRepository.Directory, operationModesRepository))
                {
                    return;
                }

                var fsw = new FileSystemWatcher(driveInfoPriority.DriveInfo.Name)
                {
                    EnableRaisingEvents = true,
                    IncludeSubdirectories = true,
                    NotifyFilter =
                        NotifyFilters.FileName |
                        NotifyFilters.DirectoryName |
                        NotifyFilters.Attributes |
                        NotifyFilters.Size |
                        NotifyFilters.LastWrite |
                        NotifyFilters.LastAccess |
                        NotifyFilters.CreationTime |
                        NotifyFilters.Security
                };

                // Watcher callbacks run on other threads, where the actor's Self is not available,
                // so the reference is captured here while still inside the actor.
                var self = Self;

                // Retries the whole created path while errors occur. With MaximumRetryAttempts of
                // 3 and constant failures, the counter goes 2, 1, 0, with a backoff delay for each
                // remaining count, so there are three attempts in all; the first fully successful
                // pass sets the counter to 0 and stops.
                fsw.Created += async (object sender, FileSystemEventArgs args) =>
                {
                    var retryAttempt = _operationModeDescriptionOptions.MaximumRetryAttempts;
                    do
                    {
                        var hasError = false;

                        try
                        {
                            var fileList = new string[] { };

                            // A created directory, such as a copied mode folder, is searched
                            // recursively for description files. A created file is taken only if
                            // its path contains the configured file name, ignoring case.
                            if (_fileSystem.Directory.Exists(args.FullPath))
                            {
                                fileList = _fileSystem.Directory.GetFiles(args.FullPath, _operationModeDescriptionOptions.Filename, SearchOption.AllDirectories);
                            }
                            else if (_fileSystem.File.Exists(args.FullPath) && args.FullPath.Contains(_operationModeDescriptionOptions.Filename, StringComparison.InvariantCultureIgnoreCase))
                            {
                                fileList = [args.FullPath];
                            }

                            await foreach (string file in SelreDor.UI.CrossCutting.Extensions.EnumerableExtensions.ToAsyncEnumerable(fileList))
                            {
                                // An invalid path ends the whole callback, including the retry
                                // loop, not just this file.
                                if (_scannerOptions.IsInvalidPath(file))
                                {
                                    return;
                                }

                                var fileInfo = _fileSystem.Path.FileSystem.FileInfo.New(file);

                                // Ask waits for the ArtifactFoundEvent handler, which replies with
                                // an empty string on success or with the error message. Any
                                // non-empty reply marks the pass as failed. A faulted or timed-out
                                // Ask makes Result throw, and the catch below also counts that as
                                // an error.
                                hasError |=
                                    await self
                                    .Ask<string>(
                                        OperationModeEntity
                                        .Create(_fileSystem, fileInfo, operationModesRepository)
                                        .ToArtifactFoundEvent()
                                    ).ContinueWith(resultTask =>
                                    {
                                        var error = resultTask.Result;
                                        if (!string.IsNullOrEmpty(error))
                                        {
                                            _log.Error($"{nameof(ArtifactFoundEvent)} - " + error);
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

                        if (hasError)
                        {
                            retryAttempt--;
                            await Task.Delay(_operationModeDescriptionOptions.GetBackoffTimeInMilliseconds(retryAttempt));
                        }
                        else
                        {
                            retryAttempt = 0;
                        }
                    } while (!retryAttempt.Equals(0));
                };
                // The event does not say which entity was affected, so every known mode is checked
                // for a missing directory or description file. The set is copied under the lock so
                // the actor can change it while this loop runs on a watcher thread.
                fsw.Deleted += (object sender, FileSystemEventArgs args) =>
                {
                    HashSet<OperationModeEntity> operationModesCopy;
                    lock (_operationModes)
                    {
                        operationModesCopy = _operationModes.ToHashSet();
                    }

                    foreach (var operationMode in
                        operationModesCopy
                        .Where(operationMode =>
                            !_fileSystem.Directory.Exists(operationMode.OperationModeDirectory) ||
                            !_fileSystem.Path.Exists(operationMode.OperationModeDescriptionPath)
                        ))
                    {
                        self.Tell(operationMode.ToArtifactLostEvent());
                    }
                };
                _filesSystemWatcher.TryAdd(driveInfoPriority.DriveInfo.Name, fsw);

                // Initial scan of the whole drive. The found events are sent without waiting for a
                // reply, so failures here are not retried.
                _fileScanningService.ScanFiles(_operationModeDescriptionOptions.Filename, _fileSystem.DirectoryInfo.New(driveInfoPriority.DriveInfo.Name))
                .ForEach(fileInfo =>
                    Self.Tell(
                        OperationModeEntity
                        .Create(_fileSystem, fileInfo, operationModesRepository)
                        .ToArtifactFoundEvent()
                    )
                );
            });
        });

        Receive<DriveScannerActor.DrivesLostEvent>(drivesLost =>
        {
            _log.Debug($"{nameof(DriveScannerActor.DrivesLostEvent)} - {drivesLost.DrivesInfoPriority.Count} Drives lost");

            // Only drives with a watcher are handled; an unknown drive name returns early, before
            // the repository lookup.
            drivesLost.DrivesInfoPriority.ForEach(driveInfoPriority =>
            {
                if (!_filesSystemWatcher.TryGetValue(driveInfoPriority.DriveInfo.Name, out var fileSystemWatcherEntry))
                {
                    return;
                }

                fileSystemWatcherEntry.Dispose();
                _filesSystemWatcher.Remove(driveInfoPriority.DriveInfo.Name);

                var operationModesRepository = _operationModesRepository[driveInfoPriority.DriveInfo.Name];

                // Tell only queues the lost events, so the repository's set is not changed while
                // this loop iterates; each entity removes itself later in the ArtifactLostEvent
                // handler.
                operationModesRepository.OperationModes.ForEach(operationMode =>
                    Self.Tell(
                        operationMode.ToArtifactLostEvent()
                    )
                );

                _operationModesRepository.Remove(driveInfoPriority.DriveInfo.Name);
            });
        });

        // The predicate splits validation results: this handler takes failures and the next takes
        // successes.
        Receive<OperationModeValidatorActor.OperationModeValidatedEvent>(operationModeValidated =>
            !operationModeValidated.Success,
            operationModeValidated =>
        {
            _log.Error($"{nameof(OperationModeValidatorActor.OperationModeValidatedEvent)} - Operation Mode Invalid: {operationModeValidated.OperationMode.OperationModeDescriptionPath}, Cause: {operationModeValidated.Error.Message}");

            lock (_operationModes)
            {
                // The message may carry a different instance than the stored one; removal still
                // works because equality is by description path.
                _operationModes.Remove(operationModeValidated.OperationMode.RemoveFromRepository());
            }
        });

        Receive<OperationModeValidatorActor.OperationModeValidatedEvent>(operationModeValidated =>
            operationModeValidated.Success,
            operationModeValidated =>
        {
            _log.Debug($"{nameof(OperationModeValidatorActor.OperationModeValidatedEvent)} - Operation Mode Valid: {operationModeValidated.OperationMode.OperationModeDescriptionPath}");

            // Uses the stored instance, since the flag must be set on it for
            // CollectAvailableOperationModesCommand to see it. A mode that was lost meanwhile, or
            // is already valid, is skipped, so each mode is announced once.
            if (!_operationModes.TryGetValue(operationModeValidated.OperationMode, out var operationModeValidatedEntry) ||
                operationModeValidatedEntry.Valid
            )
            {
                return;
            }

            operationModeValidatedEntry.SetValid();

            _notifyActor.Tell(operationModeValidatedEntry.ToOperationModeAvailableEvent());
        });

        // Only repository events for operation modes are handled; other artifact types do not
        // match either predicate and end in Unhandled.
        Receive<AutoUpdater.LazyRepositoryAvailableEvent>(lazyRepositoryNotAvailable =>
            AutoUpdateOptions.ArtifactType.OperationModes.Equals(lazyRepositoryNotAvailable.ArtifactType),
            lazyRepositoryAvailable =>
            {
                _log.Debug($"lazyRepositoryAvailable - " + lazyRepositoryAvailable.Path);

                if (lazyRepositoryAvailable.ToOperationModesRepository() is OperationModesRepository operationModesRepository)
                {
                    _operationModesRepository.TryAdd(operationModesRepository.Directory, operationModesRepository);

                    // Same directory layout as on drives: the parent of each mode directory is
                    // passed as the root directory for package checks.
                    _fileScanningService.ScanFiles(_operationModeDescriptionOptions.Filename, _fileSystem.DirectoryInfo.New(lazyRepositoryAvailable.Path))
                        .ForEach(fileInfo =>
                            Self.Tell(
                                lazyRepositoryAvailable
                                .ToRepositoryOperationMode(operationModesRepository, fileInfo.Directory.Parent.FullName, fileInfo.DirectoryName)
                                .SetOperationModeDescriptionPath(fileInfo.FullName)
                                .SetFileContent(_fileSystem)
                                .ToArtifactFoundEvent()
                            )
                        );
                }
            }
        );

        Receive<AutoUpdater.LazyRepositoryNotAvailableEvent>(lazyRepositoryNotAvailable =>
            AutoUpdateOptions.ArtifactType.OperationModes.Equals(lazyRepositoryNotAvailable.ArtifactType),
            lazyRepositoryNotAvailable =>
            {
                _log.Debug($"lazyRepositoryNotAvailable - " + lazyRepositoryNotAvailable.Path);

                // Indexes directly by the event path, so this expects the repository to have been
                // registered under that same key.
                _operationModesRepository[lazyRepositoryNotAvailable.Path].OperationModes.ForEach(operationMode =>
                    Self.Tell(operationMode.ToArtifactLostEvent())
                );

                _operationModesRepository.Remove(lazyRepositoryNotAvailable.Path);
            }
        );

        // Parses the file content, attaches the Eula and legacy dependencies, and checks packages
        // before storing the entity. Any exception, including a parse failure or a missing Eula
        // file, becomes the reply text, and the reply is empty on success. Senders that use Ask,
        // such as the watcher callback, rely on this reply.
        Receive<ArtifactFoundEvent>(artifactFound =>
        {
            _log.Debug($"Operation mode {artifactFound.OperationMode.OperationModeDescriptionPath} found");

            string error;
            try
            {
                if (_operationModeDescriptionService.ParseOperationModeDescription(artifactFound.OperationMode.GetFileContentText()) is not OperationModeDescription operationModeDescription)
                {
                    throw new Exception($"Operation Mode Description not found in {artifactFound.OperationMode.OperationModeDescriptionPath}");
                }

                artifactFound.OperationMode
                .SetOperationModeDescription(operationModeDescription)
                .SetEulaContent(_fileSystem)
                .AddLegacyDependencies(
                    _operationModeDescriptionOptions
                    .LegacyDependencies?
                    .ToDictionary()
                );

                if (!artifactFound.OperationMode.ValidateOperationMode(_fileSystem, out error))
                {
                    throw new Exception(error);
                }

                bool added;
                lock (_operationModes)
                {
                    // Equality by path makes Add return false for a file already known, for
                    // example when the watcher reports a file the initial scan found, so no second
                    // validation starts and the reply is still empty.
                    added = _operationModes.Add(artifactFound.OperationMode.AddInRepository());
                }

                if (added)
                {
                    // A new validator actor is created for each newly added mode; its
                    // OperationModeValidatedEvent reply goes to one of the two handlers above.
                    _actorFactory.CreateActor(nameof(OperationModeValidatorActor), Context)
                        .Tell(artifactFound.OperationMode.ToValidateOperationModeCommand());
                }
            }
            catch (Exception ex)
            {
                error = ex.Message;
            }

            Sender.Tell(error);
        });

        Receive<ArtifactLostEvent>(artifactLost =>
        {
            _log.Debug($"Operation mode {artifactLost.OperationMode.OperationModeDescriptionPath} got unavailable due to file not found");

            bool removed;
            lock (_operationModes)
            {
                // Equality by path means an entity rebuilt from a watcher event still matches the
                // stored one.
                removed = _operationModes.Remove(artifactLost.OperationMode.RemoveFromRepository());
            }

            // Duplicate lost events, such as a watcher deletion followed by the drive loss,
            // announce unavailability only once, because only the first removal succeeds.
            if (removed)
            {
                _notifyActor.Tell(artifactLost.OperationMode.ToOperationModeUnavailableEvent());
            }
        });
    }

    #endregion Methods
}
