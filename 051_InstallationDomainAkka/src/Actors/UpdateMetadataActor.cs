/*
 * Runs one metadata update at a time through a chain of behaviours. Ready accepts UpdateMetadata,
 * a child actor downloads the file, another child extracts it, and an integrity check over pub-sub
 * validates the extracted folder. The JSON files are then moved or rewritten, a sync command is
 * mapped over pub-sub and run by a ProcessActor, and the caller gets an UpdatedMetadata holding
 * completion or failure. Each step switches behaviour with Become, so a message that arrives in
 * the wrong state falls to Unhandled and is only logged. Request data lives in fields that the
 * next UpdateMetadata overwrites.
 */
using System.IO.Abstractions;
using Akka.Actor;
using Akka.Cluster.Tools.PublishSubscribe;
using Akka.Logger.Serilog;
using Ixdalin.Foundation;
using Ixdalin.Foundation.Akka.Actors;
using Ixdalin.Foundation.Akka.Commands;
using Ixdalin.Foundation.Akka.Events;
using InstallationDomain.Akka.Messages.Commands;
using InstallationDomain.Akka.Messages.Events;
using InstallationDomain.Akka.Payloads;
using InstallationDomain.Akka.Services.Contract;
using Newtonsoft.Json;
using SharedDomain.Messages.Commands;
using SharedDomain.Services;
using static Ixdalin.Foundation.Collections.Generic.EnumerableExtensions;
using static Ixdalin.Foundation.ObjectExtensions;
using SharedDomain.Messages.Events;

namespace InstallationDomain.Akka.Actors
{
    using Ixdalin.Foundation.Akka.LogHandler;

    public sealed class UpdateMetadataActor : ReceiveActor
    {
        public const string Name = nameof(UpdateMetadataActor);
        private readonly IFile _fileAccess;
        private readonly ILogging _log;
        private readonly IActorRef _mediator;
        private readonly IInstallationActorFactory _actorFactory;
        private readonly IProcessService _processService;
        private readonly MetadataOptions _options;
        private readonly IDirectory _directoryAccess;
        /// <summary>
        /// These topics carry the replies to the integrity check and the command mapping; they are
        /// subscribed in PreStart and unsubscribed in PostStop.
        /// </summary>
        private readonly IEnumerable<string> _topicsSubscribe = new List<string> { "MappedCommand", "ValidatedFilesIntegrity" };

        /// <summary>
        /// Captured when UpdateMetadata arrives, because every later message comes from a child,
        /// the mediator or a pipe, and Sender then no longer points at the requester.
        /// </summary>
        private IActorRef _sender;
        private string _metadataFileUrl;
        private string _metadataFilePrefixUrl;
        private string _componentName;
        private string _sourceMetadataFolder;
        private Guid _requestGuid;

        public UpdateMetadataActor(
               MetadataOptions options,
               IInstallationActorFactory actorFactory,
               IProcessService processService,
               IDirectory directoryAccess,
               IFile fileAccess)
        {
            _processService = processService.ThrowIfNull(nameof(processService));
            _actorFactory = actorFactory.ThrowIfNull(nameof(actorFactory));
            _options = options.ThrowIfNull(nameof(options));
            _directoryAccess = directoryAccess.ThrowIfNull(nameof(directoryAccess));
            _fileAccess = fileAccess.ThrowIfNull(nameof(fileAccess));
            _log = new Logging(Name, Context.GetLogger<SerilogLoggingAdapter>());
            _mediator = DistributedPubSub.Get(Context.System).Mediator;
            // Ready is the only behaviour that accepts UpdateMetadata, so a new request sent while
            // one is running goes to Unhandled.
            Become(Ready);
        }

        public static Props CreateProps(
                                        MetadataOptions options,
                                        IInstallationActorFactory actorFactory,
                                        IProcessService processService,
                                        IDirectory directoryAccess,
                                        IFile fileAccess)
            => Props.Create(() => new UpdateMetadataActor(options, actorFactory, processService, directoryAccess, fileAccess));

        protected override void Unhandled(object message)
            => _log.Debug(message.GetType().Name, "Message Unhandle");

        protected override void PreStart()
        {
            _log.Debug("Started.");
            _topicsSubscribe.ForEach(topic => _mediator.Tell(new Subscribe(topic, this.Self)));
            base.PreStart();
        }

        protected override void PostStop()
        {
            _log.Debug("Stopped.");
            _topicsSubscribe.ForEach(topic => _mediator.Tell(new Unsubscribe(topic, this.Self)));
            base.PostStop();
        }

        /// <summary>
        /// Both arms return Restart, so any child exception restarts that child; a child failing
        /// more than three times within one minute is stopped instead.
        /// </summary>
        protected override SupervisorStrategy SupervisorStrategy()
            => new OneForOneStrategy(
                                    maxNrOfRetries: 3,
                                    withinTimeRange: TimeSpan.FromMinutes(1),
                                    localOnlyDecider: ex => ex switch
                                    {
                                        System.Net.WebException _ => Directive.Restart,
                                        _ => Directive.Restart
                                    });

        private void Ready()
        {
            Receive<UpdateMetadata>(msg =>
            {
                _log.Info(nameof(UpdateMetadata), $"Guid: {msg.Guid} - Component: {msg.ComponentName} - Path: {msg.MetadataFileUrl} - Valid: {msg.IsValid}");
                HandleUpdateMedata(msg);
            });
        }

        private void DownloadingMetadata()
        {
            Receive<DownloadCompleted>(msg =>
            {
                _log.Info(nameof(DownloadCompleted), $"Guid: {msg.Guid} - File: {msg.File.Path}");
                RequestDescompressFile(msg);
            });

            Receive<DownloadFailure>(msg =>
            {
                _log.Warning(nameof(DownloadFailure), $"Guid: {msg.Guid} - ProgressPercentage: {msg.ProgressPercentage} - Message: {msg.Message} - Target: {msg.Target} - ErrorCode: {msg.ErrorCode.Name}");
                // The download error code is converted with an explicit cast, so the failure reply
                // keeps the downloader's own reason.
                ReportUpdateMetadataFailed((UpdateMetadataErrorCode)msg.ErrorCode);
            });
        }

        private void ExtractingMetadata()
        {
            // The two ExtractedFile handlers are picked by predicate in registration order; a
            // result that is neither error nor ok matches neither and goes to Unhandled.
            Receive<ExtractedFile>(msg => msg.Info.IsError, msg =>
            {
                _log.Error(nameof(ExtractedFile), "File: " + msg.Info.Error.File.Path + " - ErrorCode: " + msg.Info.Error.ErrorCode.Name);
                ReportUpdateMetadataFailed((UpdateMetadataErrorCode)msg.Info.Error.ErrorCode);
            });

            Receive<ExtractedFile>(msg => msg.Info.IsOk, msg =>
            {
                _log.Info(nameof(ExtractedFile), $"Guid: {msg.Info.Ok.Guid} - File: {msg.Info.Ok.File.Path}");
                // Kept so HandleValidatedFiles can read the JSON files from this folder once
                // validation succeeds.
                _sourceMetadataFolder = msg.Info.Ok.ExtractionPathDirectory;
                RequestIntegrityValidation(msg.Info.Ok.ExtractionPathDirectory);
            });
        }

        private void WaitingForSyncMapping()
        {
            Receive<MappedCommand<Sequence<ComponentCommand>>>(msg =>
            {
                _log.Info(nameof(MappedCommand<Sequence<ComponentCommand>>), $"{msg.ToString()}");
                RequestExecutionSequenceOfCommands(msg);
            });
        }

        private void WaitingForValidateFilesIntegrity()
        {
            // The error result is tested first, before either handler reads Ok.Values. A single
            // false entry fails the package. An Ok with no entries passes All and counts as valid.
            Receive<ValidatedFilesIntegrity>(integrity => integrity.ValidationResult.IsError, msg =>
            {
                _log.Error(nameof(ValidatedFilesIntegrity), $"Package file validation failed: RequesterId: {msg.RequesterId}");
                ReportUpdateMetadataFailed(UpdateMetadataErrorCode.EXTRACTION_CONTENT_CORRUPTED_FAILURE);
            });
            Receive<ValidatedFilesIntegrity>(integrity => integrity.ValidationResult.Ok.Values.Any(x => !x), msg =>
            {
                _log.Error(nameof(ValidatedFilesIntegrity), $"Package file validation failed: RequesterId: {msg.RequesterId}");
                ReportUpdateMetadataFailed(UpdateMetadataErrorCode.EXTRACTION_CONTENT_CORRUPTED_FAILURE);
            });
            Receive<ValidatedFilesIntegrity>(integrity => integrity.ValidationResult.Ok.Values.All(x => x), msg =>
            {
                _log.Info(nameof(ValidatedFilesIntegrity), $"RequesterId: {msg.RequesterId}");

                HandleValidatedFiles();
            });
        }

        private void SyncronizingMetadata()
        {
            Receive<ProcessSequenceExecuted>(msg =>
            {
                HandleProcessSequenceExecuted(msg);
            });
        }

        /// <summary>
        /// The reply target, guid and URLs are stored before the validity check so that even the
        /// NO_COMPRESSED_FILE reply carries them; the component name is only updated for valid
        /// requests.
        /// </summary>
        private void HandleUpdateMedata(UpdateMetadata msg)
        {
            _sender = Sender;
            _requestGuid = msg.Guid;
            _metadataFileUrl = msg.MetadataFileUrl;
            _metadataFilePrefixUrl = msg.MetadataFilePrefixUrl;

            if (!msg.IsValid)
            {
                ReportUpdateMetadataFailed(UpdateMetadataErrorCode.NO_COMPRESSED_FILE);
                return;
            }

            _componentName = msg.ComponentName;

            // The downloader is created in this actor's Context, so it is a child and falls under
            // the supervisor strategy above.
            var downloadFileActorRef = _actorFactory.CreateActor("FileDownloadActor", Context);
            var downloadFileCommand = new DownloadRequest(msg.Guid, msg.MetadataFileUrl, _options.WorkingFolder, _options.DownloadTimeout);
            downloadFileActorRef.Tell(downloadFileCommand);

            Become(DownloadingMetadata);
        }

        /// <summary>
        /// Every extracted *.json is handled in turn. A file named exactly
        /// PackageDisplayInfoJsonFileName (ordinal, case-sensitive match) is moved to
        /// PackageDisplayInfoRepository/&lt;component&gt;/&lt;name&gt;, replacing any existing
        /// file. Any other file is read as a ManifestFile, given the prefix URL as base, and
        /// written to DestinationFolder under the same name. For component Comp, the display file
        /// ends up in &lt;repository&gt;/Comp/.
        /// </summary>
        private void HandleValidatedFiles()
        {
            try
            {
                var sourceFiles = _directoryAccess.GetFiles(_sourceMetadataFolder, "*.json");

                foreach (var sourceFile in sourceFiles)
                {
                    var fileName = Path.GetFileName(sourceFile);

                    if (_options.PackageDisplayInfoJsonFileName.Equals(fileName))
                    {
                        var destinationFiles = Path.Combine(_options.PackageDisplayInfoRepository, _componentName, fileName);
                        var folder = Path.GetDirectoryName(destinationFiles);

                        if (!_directoryAccess.Exists(folder))
                        {
                            _directoryAccess.CreateDirectory(folder);
                        }

                        _fileAccess.Move(sourceFile, destinationFiles, true);
                    }
                    else
                    {
                        var content = _fileAccess.ReadAllText(sourceFile);
                        var manifest = JsonConvert.DeserializeObject<ManifestFile>(content).SetBaseUrl(_metadataFilePrefixUrl);
                        var destinationFile = Path.Combine(_options.DestinationFolder, fileName);

                        _fileAccess.Delete(destinationFile);
                        _fileAccess.WriteAllText(destinationFile, JsonConvert.SerializeObject(manifest));
                    }
                }

                // Reached only after all files are placed, so the sync command sees the rewritten
                // manifests in DestinationFolder.
                RequestSequenceCommandsForSyncMetadata();
            }
            catch (Exception ex)
            {
                // Any exception from reading, parsing, moving or writing ends the request with
                // SYNC_FAILURE; the inner exception message is logged when there is one.
                _log.Error(ex.InnerException?.Message ?? ex.Message);
                ReportUpdateMetadataFailed(UpdateMetadataErrorCode.SYNC_FAILURE);
            }

            // Runs on both paths; after a failure ReportUpdateMetadataFailed has already removed
            // the folder, and the Exists check makes this second call do nothing.
            DeleteWorkingDirectory();
        }

        private void DeleteWorkingDirectory()
        {
            // The working folder holds both the download and the extraction, and it is deleted
            // recursively as a whole.
            if (_directoryAccess.Exists(_options.WorkingFolder))
            {
                _directoryAccess.Delete(_options.WorkingFolder, true);
            }
        }

        private void RequestDescompressFile(DownloadCompleted msg)
        {
            var expandFileActorRef = _actorFactory.CreateActor("CompressedFileActor", Context);
            expandFileActorRef.Tell(new ExtractFile(msg.File, msg.Guid, _options.WorkingFolder, _componentName));
            Become(ExtractingMetadata);
        }

        private void RequestIntegrityValidation(string extractionPathDirectory)
        {
            Become(WaitingForValidateFilesIntegrity);
            _mediator.Tell(new Publish("ValidateFilesIntegrity", new ValidateFilesIntegrity(extractionPathDirectory)));
        }

        private void RequestSequenceCommandsForSyncMetadata()
        {
            // A single syncMetadata command for this component, with SyncTimeout and
            // DestinationFolder, the folder the manifests were just written to.
            var command = new SelreDorCommand(_requestGuid, CommandType.syncMetadata, _componentName, string.Empty, new SharedDomain.Timeout(_options.SyncTimeout), _options.DestinationFolder);
            var sequence = new Sequence<SelreDorCommand>(new[] { command });

            // The mapped result comes back as a MappedCommand on the subscribed topic and is
            // handled in WaitingForSyncMapping.
            _mediator.Tell(new Publish("MapCommand", new SharedDomain.Messages.Commands.MapCommand<Sequence<SelreDorCommand>>(sequence, command.Command)));
            
            Become(WaitingForSyncMapping);
        }

        private void RequestExecutionSequenceOfCommands(MappedCommand<Sequence<ComponentCommand>> msg)
        {
            var processSequence = _processService.CreateCommandSequence(_requestGuid, msg.Command, new SharedDomain.Timeout(_options.SyncTimeout));
            Become(SyncronizingMetadata);
            _log.Debug($"Publishing the process sequence mapped to be executed: {processSequence}");

            // The Ask timeout is the sum of all command timeouts; for example, three commands of
            // 30 seconds each give 90 seconds.
            var sequenceTimeout = processSequence.Messages.Select(pc => pc.Timeout).Aggregate(TimeSpan.Zero, (lhs, rhs) => lhs + rhs);

            // A new ProcessActor child runs the sequence. Its reply is piped to Self and lands in
            // SyncronizingMetadata. A failed or timed-out Ask is turned by handleTimeout into a
            // ProcessSequenceExecuted, so both outcomes go through the same handler.
            Context.ActorOf<ProcessActor>()
                    .Ask<ProcessSequenceExecuted>(processSequence, sequenceTimeout)
                    .PipeTo(Self, failure: ex => handleTimeout(ex));
        }

        private void HandleProcessSequenceExecuted(ProcessSequenceExecuted msg)
        {
            // One error event among the results is enough to report SYNC_FAILURE; success is
            // replied only when every event is ok.
            if (msg.Events.Any(e => e.IsError))
            {
                _log.Info($"Metadata sync failed: {msg.ToString()}");
                ReportUpdateMetadataFailed(UpdateMetadataErrorCode.SYNC_FAILURE);
                return;
            }

            _log.Info($"Metadata sync command executed: {msg.ToString()}");
            _sender.Tell(new UpdatedMetadata(new UpdateMetadataCompleted(_requestGuid, _metadataFileUrl)));
            Become(Ready);
        }

        /// <summary>
        /// Wraps the exception as a single-error ProcessSequenceExecuted with code 408 and the
        /// inner exception text (or the exception's own text). HandleProcessSequenceExecuted then
        /// reports it as an ordinary sync failure.
        /// </summary>
        private object handleTimeout(Exception ex)
        {
            _log.Warning("Ask Timeout Exceeded");
            var errors = new List<Ixdalin.Foundation.Result<Ixdalin.Foundation.Akka.Events.ProcessExecuted, Ixdalin.Foundation.Akka.Events.ProcessError>>();
            var error = new Ixdalin.Foundation.Akka.Events.ProcessError(ex.InnerException?.ToString() ?? ex.ToString(), 408, null, null);
            errors.Add(Ixdalin.Foundation.Result.Error<Ixdalin.Foundation.Akka.Events.ProcessExecuted, Ixdalin.Foundation.Akka.Events.ProcessError>(error));

            return new Ixdalin.Foundation.Akka.Events.ProcessSequenceExecuted(errors);
        }

        /// <summary>
        /// Every failure path ends here: reply to the stored requester, go back to Ready, then
        /// remove the working folder.
        /// </summary>
        private void ReportUpdateMetadataFailed(UpdateMetadataErrorCode errorCode)
        {
            var updateMetadataFailed = new UpdateMetadataFailed(_requestGuid, _metadataFileUrl, errorCode);

            _sender.Tell(new UpdatedMetadata(updateMetadataFailed));
            Become(Ready);
            DeleteWorkingDirectory();
        }
    }
}
