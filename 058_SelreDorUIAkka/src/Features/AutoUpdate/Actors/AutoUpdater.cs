/*
 * An Akka actor that downloads artifacts from configured remote sources into a local root
 * directory and reports where they can be found. It starts in Ready and waits for a
 * MappedDeviceOperationMode event with a defined mode; any other message is stashed by Unhandled
 * and replayed once it switches to OperationSetted. There, a StartCommand for a known
 * configuration builds a stream: the source fetches the artifact structure and descriptions, the
 * flow groups them and expands them into (Uri, target) pairs, and the sink downloads each missing
 * file. After each run it installs a file watcher, publishes LazyRepositoryAvailableEvent, replies
 * with FinishEvent and starts a periodic timer that re-sends the command.
 */
namespace SelreDor.UI.Akka.Features.AutoUpdate.Actors;

using System.Diagnostics.CodeAnalysis;
using System.IO;

using global::Akka;
using global::Akka.Actor;
using global::Akka.Dispatch;
using global::Akka.Event;
using global::Akka.Streams;
using global::Akka.Streams.Dsl;
using global::Akka.Util.Internal;

using Microsoft.Extensions.Options;

using SelreDor.Downloader.Client.Contract;
using SelreDor.UI.Akka.Configurations;
using SelreDor.UI.Akka.Features.AutoUpdate.Entities.Interfaces;
using SelreDor.UI.Akka.Features.AutoUpdate.Services.Interfaces;
using SelreDor.UI.Akka.Features.AutoUpdate.ValueObjects;
using SelreDor.UI.Akka.Features.OperationMode.Actors;
using SelreDor.UI.Akka.Features.SoftwarePackages.Actors.PackageDescription;
using static SelreDor.UI.Domain.Enums;

[ExcludeFromCodeCoverage]
public class AutoUpdater : ReceiveActor, IWithStash, IWithTimers
{
    /// <summary>
    /// Names one key of AutoUpdateOptions.ArtifactSources; the timer re-sends this same instance on
    /// every polling interval.
    /// </summary>
    public record StartCommand
    {
        public string Configuration { get; private set; }

        protected StartCommand(string configuration)
        {
            Configuration = configuration;
        }

        public static StartCommand Create(string configuration) =>
            new StartCommand(configuration);
    }

    /// <summary>
    /// Reply sent to the StartCommand sender; Success is true only when Execute finishes the stream
    /// without cancellation.
    /// </summary>
    public record FinishEvent
    {
        public bool Success { get; private set; }
        public Exception Exception { get; private set; }
        public bool InternetConnectionRequired { get; private set; }

        private FinishEvent(bool success)
        {
            Success = success;
        }

        private FinishEvent(Exception exception)
        {
            Success = false;
            Exception = exception;
        }

        /// <summary>
        /// Called with no arguments, this yields a failed result with no exception attached.
        /// </summary>
        public static FinishEvent Create(bool success = false, bool internetConnectionRequired = false) => new FinishEvent(success) { InternetConnectionRequired = internetConnectionRequired };
        public static FinishEvent Create(Exception exception) => new FinishEvent(exception);
    }

    /// <summary>
    /// Published on the event stream after every run, whether or not it succeeded; the To...
    /// methods turn it into scanner-actor repositories and entities that are marked for lazy load
    /// and carry RemoteUrl.
    /// </summary>
    public record LazyRepositoryAvailableEvent(
        string Path,
        string RemoteUrl,
        int Priority,
        AutoUpdateOptions.ArtifactType ArtifactType)
    {
        public static readonly Type TOPIC = typeof(LazyRepositoryAvailableEvent);

        public static LazyRepositoryAvailableEvent Create(
            string path,
            string remoteUrl,
            int priority,
            AutoUpdateOptions.ArtifactType artifactType) =>
            new LazyRepositoryAvailableEvent(path, remoteUrl, priority, artifactType);

        public OperationModeScannerActor.OperationModesRepository ToOperationModesRepository()
        {
            return OperationModeScannerActor.OperationModesRepository.Create(
                this.Path,
                this.Priority);
        }

        public PackageScannerActor.PackagesRepository ToPackagesRepository()
        {
            return PackageScannerActor.PackagesRepository.Create(
                this.Path,
                this.Priority);
        }

        public OperationModeScannerActor.OperationModeEntity ToRepositoryOperationMode(
            OperationModeScannerActor.OperationModesRepository operationModesRepository,
            string operationModeRootDirectory,
            string operationModeDirectory)
        {
            return OperationModeScannerActor.OperationModeEntity.Create()
                .SetLazyLoad(true)
                .SetOperationModesRepository(operationModesRepository)
                .SetOperationModeRootDirectory(operationModeRootDirectory)
                .SetOperationModeDirectory(operationModeDirectory)
                .SetRemoteUrl(this.RemoteUrl);
        }

        public PackageScannerActor.PackageEntity ToRepositoryPackge(
            PackageScannerActor.PackagesRepository packagesRepository,
            string packageDirectory)
        {
            return PackageScannerActor.PackageEntity.Create()
                .SetLazyLoad(true)
                .SetPackagesRepository(packagesRepository)
                .SetPackageDirectory(packageDirectory)
                .SetRemoteUrl(this.RemoteUrl);
        }
    }

    /// <summary>
    /// Published by the watcher's Deleted handler once the configuration folder is removed.
    /// </summary>
    public record LazyRepositoryNotAvailableEvent(string Path, AutoUpdateOptions.ArtifactType ArtifactType)
    {
        public static readonly Type TOPIC = typeof(LazyRepositoryNotAvailableEvent);

        public static LazyRepositoryNotAvailableEvent Create(
            string path,
            AutoUpdateOptions.ArtifactType artifactType) =>
            new LazyRepositoryNotAvailableEvent(path, artifactType);
    }

    /// <summary>
    /// Bundles the three stream stages; the implicit conversions let CreateStream return a plain
    /// tuple and let callers deconstruct it.
    /// </summary>
    internal record struct AutoUpdateStream(
            Source<(string, IArtifact), NotUsed> Source,
            Flow<(string, IArtifact), (Uri, string), NotUsed> Flow,
            Sink<(Uri, string), Task<Done>> Sink)
    {
        public static implicit operator (Source<(string, IArtifact), NotUsed>, Flow<(string, IArtifact), (Uri, string), NotUsed>, Sink<(Uri, string), Task<Done>>)(AutoUpdateStream value)
                    => (value.Source, value.Flow, value.Sink);

        public static implicit operator AutoUpdateStream((Source<(string, IArtifact), NotUsed>, Flow<(string, IArtifact), (Uri, string), NotUsed>, Sink<(Uri, string), Task<Done>>) value)
            => new AutoUpdateStream(value.Item1, value.Item2, value.Item3);
    };

    public const string NAME = nameof(AutoUpdater);

    private readonly ILoggingAdapter _loggingAdapter = Context.GetLogger();
    private readonly EventStream _eventStream = Context.System.EventStream;

    private readonly AutoUpdateOptions _autoUpdateOptions;
    private readonly IDownloaderClient _downloaderClient;
    private readonly ISourceFacade _sourceFacade;
    private readonly ArtifactPriorityOptions _artifactPriorityOptions;
    /// <summary>
    /// Holds one watcher per configuration; it is only touched under a lock because
    /// FileSystemWatcher raises its events on thread-pool threads, not in the actor's context.
    /// </summary>
    private readonly Dictionary<string, FileSystemWatcher> _filesSystemWatcher = new Dictionary<string, FileSystemWatcher>();

    /// <summary>
    /// Replaced by Execute for each run; the stream stages, the download callback and the Deleted
    /// handler all read the current instance.
    /// </summary>
    private CancellationTokenSource cancellationTokenSource;

    private readonly Type[] _topicsSubscribe =
    {
            typeof(Ixdalin.SelreDor.SDK.Features.Operation.Messages.Events.MappedDeviceOperationMode),
        };
    /// <summary>
    /// Tracks the (Uri, target) pairs already scheduled in the current run, so a pair produced
    /// twice is downloaded only once; it is cleared at each StartCommand.
    /// </summary>
    private readonly HashSet<(Uri ArtifactUri, string ArtifactTarget)> downloadControl = new HashSet<(Uri ArtifactUri, string ArtifactTarget)>();

    public AutoUpdater(
        IOptions<AutoUpdateOptions> autoUpdateOptions,
        IDownloaderClient downloaderClient,
        ISourceFacade sourceFacade,
        IOptions<ArtifactPriorityOptions> artifactPriorityOptions)
    {
        this._autoUpdateOptions = autoUpdateOptions.Value;
        this._downloaderClient = downloaderClient;
        this._sourceFacade = sourceFacade;
        this._artifactPriorityOptions = artifactPriorityOptions.Value;

        // Wipes the whole download root recursively, so every new actor instance starts from an
        // empty tree.
        if (Directory.Exists(this._autoUpdateOptions.Path))
        {
            Directory.Delete(this._autoUpdateOptions.Path, true);
        }

        Directory.CreateDirectory(this._autoUpdateOptions.Path);

        // Ready is the initial behaviour; until a defined operation mode arrives, StartCommands
        // fall through to Unhandled and are stashed.
        this.Become(this.Ready);
    }

    protected override void PreStart()
    {
        this._loggingAdapter.Debug("Started.");

        // Subscription is needed because MappedDeviceOperationMode arrives through the event
        // stream rather than being sent to this actor directly.
        this._topicsSubscribe.ForEach(topic => this._eventStream.Subscribe(this.Self, topic));

        base.PreStart();
    }
    protected override void PostStop()
    {
        this._loggingAdapter.Debug("Stopped.");

        this._topicsSubscribe.ForEach(topic => this._eventStream.Unsubscribe(this.Self, topic));

        base.PostStop();
    }

    /// <summary>
    /// Akka assigns Timers and Stash because the class implements IWithTimers and IWithStash.
    /// </summary>
    public ITimerScheduler Timers { get; set; }
    public IStash Stash { get; set; }

    /// <summary>
    /// Source.Single(string.Empty) only triggers one structure fetch. Each index entry is then
    /// described with up to 10 requests in flight, and SelectAsync keeps upstream order. The flow
    /// drops entries whose artifact is null and folds the rest into a dictionary keyed by
    /// ArtifactCategorization. Because Aggregate emits only when upstream completes, no download
    /// starts before every description has been fetched.
    /// </summary>
    private AutoUpdateStream CreateStream(KeyValuePair<string, AutoUpdateOptions.ArtifactSource> autoUpdateOption)
    {
        var source = Source.Single(string.Empty)
                        .SelectAsync(1, async (_) => await this._sourceFacade.GetArtifactsStructureAsync(autoUpdateOption, this.cancellationTokenSource.Token))
                        .SelectMany(sourceArtifactIndex => sourceArtifactIndex)
                        .SelectAsync(
                            parallelism: 10,
                            async sourceArtifactIndex => await this._sourceFacade.GetArtifactsDescriptionAsync(sourceArtifactIndex, this.cancellationTokenSource.Token));

        var flow = Flow.Create<(string, IArtifact)>()
                        .Where(artifact => artifact.Item2 != null)
                        .Select((artifact) => artifact)
                        .Aggregate(new Dictionary<ArtifactCategorization, IArtifact>(), (dictionaryArtifact, artifactStructure) => artifactStructure.Item2.AddArtifactsGroup(dictionaryArtifact, artifactStructure))
                        .SelectMany(artifactStructure => artifactStructure)
                        .SelectMany(artifactStructure => artifactStructure.Value.GetNestedArtifacts(this._autoUpdateOptions.Path));

        // Up to 100 downloads run at once; each element waits here until its own download reports
        // completion.
        var sink = Sink.ForEachAsync<(Uri ArtifactUri, string ArtifactTarget)>(100, async artifact =>
            {
                // The pair is recorded even when the file already exists. A repeated pair, or a
                // target left on disk by an earlier run, therefore causes no new download.
                if (this.downloadControl.Add(artifact) && ! File.Exists(artifact.ArtifactTarget))
                {
                    var finished = false;

                    // DownloadFile is callback-based, so completion is signalled only through
                    // downloadFinished setting finished.
                    this._downloaderClient.DownloadFile(
                        requestId: Guid.NewGuid(),
                        downloadSource: Downloader.Client.ValueObjects.DownloadSource.Create(artifact.ArtifactUri.ToString()),
                        destinationDirectory: new FileInfo(artifact.ArtifactTarget).Directory,
                        progressChanged: progressChanged =>
                        {
                            this._loggingAdapter.Debug($"[{progressChanged.RequestId}] Progress: {progressChanged.Percentage}");
                        },
                        downloadFinished: downloadFinished =>
                        {
                            if (downloadFinished.Exception is not null)
                            {
                                // A single failed download cancels the whole run. That triggers
                                // the callback registered in Execute, which deletes the download
                                // root, and Execute then returns a failed FinishEvent.
                                this.cancellationTokenSource.Cancel();
                                this._loggingAdapter.Error(downloadFinished.Exception, $"[{downloadFinished.RequestId}] Error occurred during download");
                            }

                            this._loggingAdapter.Info($"[{downloadFinished.RequestId}] Download finished");
                            // finished is set on both success and error, so the polling loop below
                            // ends in either case.
                            finished = true;
                        });

                    // Polls every 100 ms to turn the callback into an awaitable completion for
                    // ForEachAsync.
                    do
                    {
                        await Task.Delay(100);
                    }
                    while (!finished);
                }
            });

        return (source, flow, sink);
    }

    private void Ready()
    {
        this.Receive<Ixdalin.SelreDor.SDK.Features.Operation.Messages.Events.MappedDeviceOperationMode>(mappedDeviceOperationMode =>
        {
            // A mapped mode whose status is UNDEFINED leaves the actor in Ready, so stashed
            // commands stay stashed.
            if (OperationModeStatus.FromOperationMode(mappedDeviceOperationMode.Outcome.Ok.OperationMode) == OperationModeStatus.UNDEFINED)
            {
                return;
            }

            // Become must come first so that the unstashed StartCommands are handled by
            // OperationSetted rather than stashed again.
            this.Become(this.OperationSetted);
            this.Stash.UnstashAll();
        });
    }

    private void OperationSetted()
    {
        // Handles commands whose configuration exists; the second Receive below takes the
        // complementary predicate, so every StartCommand matches exactly one handler.
        this.ReceiveAsync<StartCommand>(
            async startCommand =>
            {
                // Clearing the set lets each timer-triggered run re-evaluate every artifact; files
                // already on disk are still skipped by the sink's File.Exists check.
                this.downloadControl.Clear();

                var autoUpdateOption = this._autoUpdateOptions.GetSource(startCommand.Configuration);
                var autoUpdateStream = this.CreateStream(autoUpdateOption);

                var finishEvent =
                    await this.Execute(Context.System, autoUpdateStream);

                // The watcher is replaced and the available event is published even when
                // finishEvent reports failure.
                this.AddRepositoryWatcher(startCommand.Configuration);

                var lazyRepositoryAvailableEvent =
                    LazyRepositoryAvailableEvent.Create(
                        path: System.IO.Path.Combine(this._autoUpdateOptions.Path, startCommand.Configuration),
                        remoteUrl: autoUpdateOption.Value.Url.ToString(),
                        priority: this._artifactPriorityOptions.GetPriority("Internet"),
                        artifactType: autoUpdateOption.Value.ArtifactType);

                this._eventStream.Publish(lazyRepositoryAvailableEvent);

                this.Sender.Tell(finishEvent);

                // Timers are keyed by configuration name, so repeated commands for one
                // configuration start at most one timer; the first repeat comes one Pooling
                // interval after this run ends.
                if (!this.Timers.IsTimerActive(startCommand.Configuration))
                {
                    this.Timers.StartPeriodicTimer(startCommand.Configuration, startCommand, this._autoUpdateOptions.Pooling, this._autoUpdateOptions.Pooling);
                }
            },
            startCommand => this._autoUpdateOptions.ArtifactSources.ContainsKey(startCommand.Configuration));

        this.Receive<StartCommand>(
            startCommand =>
            {
                this._loggingAdapter.Warning($"Configuration {startCommand.Configuration} not found");
                this.Sender.Tell(FinishEvent.Create(false));
            },
            startCommand => !this._autoUpdateOptions.ArtifactSources.ContainsKey(startCommand.Configuration));
    }

    /// <summary>
    /// Each run gets a token source that cancels itself after Timeout; timeout, a download error
    /// and any exception all lead to the same callback.
    /// </summary>
    private async Task<FinishEvent> Execute(
        ActorSystem actorSystem,
        AutoUpdateStream autoUpdateStream)
    {
        using (this.cancellationTokenSource = new CancellationTokenSource(this._autoUpdateOptions.Timeout))
        {
            // On cancellation the whole download root is deleted recursively, not only the current
            // configuration's folder.
            this.cancellationTokenSource.Token.Register(() =>
            {
                this._loggingAdapter.Warning($"Cancellation requested!");

                if (System.IO.Directory.Exists(this._autoUpdateOptions.Path))
                {
                    System.IO.Directory.Delete(this._autoUpdateOptions.Path, true);
                }
            });

            try
            {
                // PreMaterialize materializes the source and returns, as Item2, a source usable
                // once, which is then joined to the flow and sink; awaiting RunWith waits for the
                // sink's Task<Done>.
                await autoUpdateStream.Source
                    .PreMaterialize(actorSystem)
                    .Item2
                    .Via(autoUpdateStream.Flow)
                    .RunWith(autoUpdateStream.Sink, actorSystem);

                // A failed download cancels the token without failing the stream, so completion
                // alone does not mean success.
                if (this.cancellationTokenSource.IsCancellationRequested)
                {
                    return FinishEvent.Create(false);
                }
            }
            catch (Exception exception)
            {
                // Cancelling here runs the registered callback, so a failed run also removes the
                // download root.
                await this.cancellationTokenSource.CancelAsync();
                this._loggingAdapter.Error(exception, "Error occurred during execution");
                // The inner exception, when present, is reported instead of its wrapper.
                return FinishEvent.Create(exception.InnerException ?? exception);
            }
        }

        return FinishEvent.Create(true);
    }

    /// <summary>
    /// Replaces any watcher registered for this configuration, disposing the old one before a new
    /// one is added.
    /// </summary>
    private void AddRepositoryWatcher(string configuration)
    {
        // Remove existing watcher
        lock (this._filesSystemWatcher)
        {
            if (this._filesSystemWatcher.TryGetValue(configuration, out var existingWatcher))
            {
                existingWatcher.Dispose();
                this._filesSystemWatcher.Remove(configuration);
            }
        }

        // The root may have been deleted by a cancellation; it must exist because
        // FileSystemWatcher cannot be constructed on a missing path.
        Directory.CreateDirectory(this._autoUpdateOptions.Path);

        // The watcher covers the entire root and its subdirectories, so a deletion anywhere under
        // it invalidates this configuration.
        var watcher = new FileSystemWatcher(_autoUpdateOptions.Path)
        {
            Filter = "*",
            EnableRaisingEvents = true,
            IncludeSubdirectories = true,
            NotifyFilter = NotifyFilters.FileName
                         | NotifyFilters.DirectoryName
                         | NotifyFilters.Attributes
                         | NotifyFilters.Size
                         | NotifyFilters.LastWrite
                         | NotifyFilters.LastAccess
                         | NotifyFilters.CreationTime
                         | NotifyFilters.Security
        };

        // On any deletion the configuration folder is removed, with errors ignored, and then the
        // watcher unregisters itself.
        watcher.Deleted += (sender, e) =>
        {
            var path = System.IO.Path.Combine(this._autoUpdateOptions.Path, configuration);
            var source = this._autoUpdateOptions.GetSource(configuration);

            if (Directory.Exists(path))
            {
                try
                {
                    Directory.Delete(path, true);
                }
                catch { }
            }

            lock (this._filesSystemWatcher)
            {
                // If this watcher has already been removed or replaced by a later run, the handler
                // stops. Further events, including those caused by the Directory.Delete above,
                // therefore publish nothing, and each watcher publishes at most once.
                if (!this._filesSystemWatcher.TryGetValue(configuration, out var currentWatcher)
                    || !ReferenceEquals(currentWatcher, watcher))
                {
                    return;
                }

                currentWatcher.Dispose();
                this._filesSystemWatcher.Remove(configuration);
            }

            if (e.ChangeType == WatcherChangeTypes.Deleted)
            {
                var lazyRepositoryNotAvailableEvent =
                    LazyRepositoryNotAvailableEvent.Create(path, source.Value.ArtifactType);

                this._eventStream.Publish(lazyRepositoryNotAvailableEvent);
            }
        };

        lock (this._filesSystemWatcher)
        {
            this._filesSystemWatcher.Add(configuration, watcher);
        }
    }

    /// <summary>
    /// Every message without a matching handler is stashed instead of being passed to the base
    /// implementation, so nothing goes to dead letters; this includes StartCommands received in
    /// Ready and later MappedDeviceOperationMode events received in OperationSetted.
    /// </summary>
    protected override void Unhandled(object message)
    {
        this.Stash.Stash();
    }
}
