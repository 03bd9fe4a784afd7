/*
 * Actor that prepares one component's metadata files, runs the sync commands mapped for it, and
 * replies with a MetadataUpdated status. A request passes through three behaviours. Ready rewrites
 * the JSON files and publishes a MapCommand over distributed pub-sub. MappingSyncCommands waits
 * for the mapped commands and hands them to a process actor. SyncronizingMetadata turns the
 * execution result into a status. The requester and request are held in fields between these
 * steps, and each reply returns the actor to Ready.
 */
using Akka.Actor;
using Akka.Cluster.Tools.PublishSubscribe;
using Akka.Event;
using System.IO.Abstractions;
using System.Text.RegularExpressions;
using InstallationDomain.Akka.Extensions;
using InstallationDomain.Akka.Features.Installation;
using InstallationDomain.Akka.Features.Installation.DTO;
using InstallationDomain.Akka.Features.Installation.Messages.Commands;
using InstallationDomain.Akka.Features.Installation.Messages.Events;
using InstallationDomain.Akka.Features.Installation.Services.Contract;
using InstallationDomain.Akka.Features.Metadata.Configurations;
using InstallationDomain.Akka.Features.Metadata.Messages.Commands;
using InstallationDomain.Akka.Features.Metadata.Messages.Events;
using InstallationDomain.Akka.Features.Metadata.Services.Contract;
using InstallationDomain.Akka.Messages.Contract;
using Ixdalin.Foundation;
using Ixdalin.Foundation.Akka;
using Ixdalin.Foundation.Akka.Commands;
using Ixdalin.Foundation.Akka.Events;
using Ixdalin.Foundation.Collections.Generic;

namespace InstallationDomain.Akka.Features.Metadata.Actors;

public sealed class MetadataUpdater : ReceiveActor
{
    public const string Name = "MetadataUpdater";

    private readonly ILoggingAdapter _log;
    private readonly IActorRef _mediator;
    private readonly MetadataOptions _options;
    private readonly IMetadataActorFactory _actorFactory;
    private readonly IDirectory _directoryAccess;
    private readonly IFile _fileAccess;
    private readonly IProcessService _processService;
    /// <summary>
    /// Topics joined in PreStart and left in PostStop. The mapped commands come back through this
    /// subscription.
    /// </summary>
    private readonly string[] _topicsSubscribe = { nameof(MappedCommand<object>) };
    private IActorRef? _sender;
    private UpdateMetadata? _originalMessage;

    public MetadataUpdater(
        MetadataOptions options,
        IMetadataActorFactory actorFactory,
        IProcessService processService,
        IDirectory directoryAccess,
        IFile fileAccess)
    {
        ArgumentNullException.ThrowIfNull(options);
        ArgumentNullException.ThrowIfNull(actorFactory);
        ArgumentNullException.ThrowIfNull(directoryAccess);
        ArgumentNullException.ThrowIfNull(fileAccess);
        ArgumentNullException.ThrowIfNull(processService);

        _options = options;

        _actorFactory = actorFactory;
        _directoryAccess = directoryAccess;
        _fileAccess = fileAccess;
        _processService = processService;

        _log = Context.GetLogger();
        _mediator = DistributedPubSub.Get(Context.System).Mediator;

        Become(Ready);
    }

    public static Props CreateProps(
        MetadataOptions options,
        IMetadataActorFactory actorFactory,
        IProcessService processService,
        IDirectory directoryAccess,
        IFile fileAccess)
    {
        return Props.Create<MetadataUpdater>(options, actorFactory, processService, directoryAccess, fileAccess);
    }

    /// <summary>
    /// When the actor is restarted after a failure, such as the ArgumentException from
    /// HandleMetadataFiles, this step still reports. A failing message that carries a correlation
    /// id gets an UNKNOWN MetadataUpdated, sent to the parent rather than to the stored requester.
    /// </summary>
    protected override void PreRestart(Exception reason, object message)
    {
        if (message is MessageIdentifiable<Guid> matchedMessage)
        {
            var msg = new MetadataUpdated(matchedMessage.CorrelationId, MetadataUpdateStatus.UNKNOWN);
            Context.Parent.Tell(msg);
        }

        base.PreRestart(reason, message);
    }

    protected override void PreStart()
    {
        _topicsSubscribe.ForEach(topic => _mediator.Tell(new Subscribe(topic, Self)));
        base.PreStart();
    }

    protected override void PostStop()
    {
        _topicsSubscribe
            .ForEach(topic => _mediator.Tell(new Unsubscribe(topic, Self)));
        base.PostStop();
    }

    private void Ready()
    {
        Receive<UpdateMetadata>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);
            _sender = Sender;
            _originalMessage = msg;

            // Files are prepared before publishing, so the sync command sees the rewritten
            // destination folder. An exception here fails the actor before anything is published.
            HandleMetadataFiles(msg);

            var createSyncMetadataCommand = new Sequence<SelreDorCommand>(
                new SelreDorCommand(
                    msg.CorrelationId,
                    SelreDorCommandType.syncMetadata,
                    msg.ComponentName,
                    _options.SyncTimeout,
                    _options.DestinationFolder)
            );
            var mapCommand =
                new MapCommand<Sequence<SelreDorCommand>>(msg.CorrelationId, createSyncMetadataCommand);
            _mediator.Tell(new Publish(nameof(MapCommand<object>), mapCommand));
            Become(MappingSyncCommands);
        });
    }

    private void MappingSyncCommands()
    {
        Receive<MappedCommand<Sequence<ComponentCommand>>>(msg =>
        {
            _log.Info(nameof(MappedCommand<object>), $"{msg}");

            // An empty mapping ends the request at once with NO_COMMANDS_TO_SYNC, without starting
            // any process.
            if (!msg.Command.Messages.Any())
            {
                ReportMetadataUpdated(MetadataUpdateStatus.NO_COMMANDS_TO_SYNC);
                return;
            }

            ProcessSequence processSequence =
                _processService.CreateCommandSequence(msg.CorrelationId, msg.Command, _options.SyncTimeout);

            Become(SyncronizingMetadata);

            _log.Debug($"Publishing the process sequence mapped to be executed: {processSequence}");

            // The Ask waits for the sum of all process timeouts. For example, two commands of five
            // minutes each allow ten minutes.
            var timeout = processSequence
                .Messages
                .Select(pc => pc.Timeout)
                .Aggregate(TimeSpan.Zero, (lhs, rhs) => lhs + rhs);

            _actorFactory.CreateActor("ProcessActor", Context)
                .Ask<ProcessSequenceExecuted>(processSequence, timeout)
                .PipeTo(Self,
                    failure: ex =>
                    {
                        _log.Warning("Ask Timeout Exceeded");
                        var events = new List<Result<ProcessExecuted, ProcessError>>();

                        var processError = new ProcessError(
                            (ex.InnerException ?? ex).ToString(), 408);

                        events.Add(Result.Error<ProcessExecuted, ProcessError>(processError));

                        return new ProcessSequenceExecuted(events);
                    });
        });
    }

    private void SyncronizingMetadata()
    {
        // Registered first because ReceiveActor tries handlers in order. Any error gives
        // SYNC_FAILURE, so only an error-free sequence reaches the SUCCESS handler.
        Receive<ProcessSequenceExecuted>(
            predicate: msg => msg.Events.Any(e => e.IsError),
            handler: msg =>
            {
                _log.Info($"Metadata sync failed: {msg}");
                ReportMetadataUpdated(MetadataUpdateStatus.SYNC_FAILURE);
            });

        Receive<ProcessSequenceExecuted>(msg =>
        {
            _log.Info($"Metadata sync command executed: {msg}");
            ReportMetadataUpdated(MetadataUpdateStatus.SUCCESS);
        });
    }

    /// <summary>
    /// Handles each JSON file in the source folder. The configured display info file is moved, with
    /// overwrite, into the repository under the component name. Every other file is written to the
    /// destination folder with its url rewritten.
    /// </summary>
    private void HandleMetadataFiles(UpdateMetadata msg)
    {
        var metadataFiles = _directoryAccess.GetFiles(msg.SourceMetadataFolder, "*.json");
        foreach (var file in metadataFiles)
        {
            string fileName = Path.GetFileName(file);
            if (_options.PackageDisplayInfoJsonFileName.Equals(fileName))
            {
                var uiInf = Path.Combine(_options.PackageDisplayInfoRepository, msg.ComponentName, fileName);
                // Rejects component names such as ..\other that would place the file outside the
                // repository.
                if (!IsInsideFolder(_options.PackageDisplayInfoRepository, uiInf))
                {
                    throw new ArgumentException(
                        $"Component name '{msg.ComponentName}' does not resolve to a folder inside the display info repository.");
                }

                var parentDir = Path.GetDirectoryName(uiInf);
                if (!_directoryAccess.Exists(parentDir))
                {
                    _directoryAccess.CreateDirectory(parentDir);
                }

                _fileAccess.Move(file, uiInf, true);
                continue;
            }

            var destinationPath = Path.Combine(_options.DestinationFolder, fileName);

            var metaDataString = _fileAccess.ReadAllText(file);
            // Captures from "url": " to the last ", on that line, because . does not cross line
            // ends. With no match the group is empty and the file is copied unchanged.
            var match = Regex.Match(metaDataString, "\"url\": \"(.*)\",");

            var binaryUrl = match.Groups[1].Value;
            if (Uri.TryCreate(binaryUrl, UriKind.Absolute, out var uri))
            {
                if (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
                {
                    // An http or https url is pointed at the local service cache. A url path of
                    // /pkgs/a.zip with cache C:\cache becomes C:\cache\pkgs\a.zip. Path.Join keeps
                    // the cache prefix despite the leading separator.
                    binaryUrl = Path.Join(_options.ServiceCache, uri.LocalPath.Replace("/", "\\"));
                }
            }

            // Expands %VAR% references, then doubles each lone backslash for JSON escaping and
            // leaves existing pairs alone. For example, C:\cache\a.zip becomes C:\\cache\\a.zip.
            binaryUrl =
                Regex.Replace(Environment.ExpandEnvironmentVariables(binaryUrl), @"(?<!\\)\\(?!\\)", @"\\");
            if (!string.IsNullOrEmpty(match.Groups[1].Value))
            {
                metaDataString = metaDataString.Replace(match.Groups[1].Value, binaryUrl);
            }

            _fileAccess.WriteAllText(destinationPath, metaDataString);
        }
    }

    private static bool IsInsideFolder(string baseFolder, string path)
    {
        // The trailing separator stops a sibling like C:\repo2 from counting as inside C:\repo. An
        // empty base means the current directory, and the comparison ignores case.
        var basePath = Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? "." : baseFolder);
        if (!Path.EndsInDirectorySeparator(basePath))
        {
            basePath += Path.DirectorySeparatorChar;
        }

        var fullPath = Path.GetFullPath(path);
        return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
    }

    private void ReportMetadataUpdated(MetadataUpdateStatus status)
    {
        // Replies to the requester of the current request, then returns to Ready so that a new
        // UpdateMetadata is handled again.
        var updatedMsg = new MetadataUpdated(_originalMessage!.CorrelationId, status);

        _sender!.Tell(updatedMsg);
        Become(Ready);
    }
}
