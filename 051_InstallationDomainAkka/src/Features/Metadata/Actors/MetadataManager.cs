/*
 * Runs a metadata request through a fixed chain of steps and reports one MetadataProcessed result
 * to whoever sent the ProcessMetadata. The steps are download, hash check, extraction, integrity
 * check, component validation, optional pre- and post-install dependency validation, and update.
 * Each step is handled by a child actor from the factory or by the shared hash validator. The
 * actor switches behaviour with Become after sending each request, so only the reply expected for
 * the current step is matched. The per-request fields carry the requester, command and extracted
 * folder from one step to the next. ReportMetadataProcessed ends every path by answering the
 * requester, returning to Ready and deleting the working folder.
 */
using Akka.Actor;
using Akka.Event;
using Akka.Hosting;
using Ixdalin.Foundation.Collections.Generic;
using InstallationDomain.Akka.Extensions;
using InstallationDomain.Akka.Features.Hashing.Actors;
using InstallationDomain.Akka.Features.Hashing.Messages.Commands;
using InstallationDomain.Akka.Features.Hashing.Messages.Events;
using InstallationDomain.Akka.Features.Installation.Messages.Commands;
using InstallationDomain.Akka.Features.Metadata.Configurations;
using InstallationDomain.Akka.Features.Metadata.Messages.Commands;
using InstallationDomain.Akka.Features.Metadata.Messages.Events;
using InstallationDomain.Akka.Features.Metadata.Services.Contract;
using InstallationDomain.Akka.Messages.Contract;
using InstallationDomain.Akka.Services.Contract;
using System.IO.Abstractions;

namespace InstallationDomain.Akka.Features.Metadata.Actors;

/// <summary>
///     Actor for processing metadata.
/// </summary>
internal sealed class MetadataManager : ReceiveActor
{
    /// <summary>
    ///     Actor name.
    /// </summary>
    public const string Name = "MetadataManager";

    private readonly ILoggingAdapter _log;
    private readonly MetadataOptions _options;
    private readonly IMetadataActorFactory _actorFactory;
    private readonly IDirectory _directoryAccess;
    private readonly IFile _fileAccess;
    private readonly IMetadataMapper _metadataMapper;
    private readonly IActorRef _hashValidator;


    /// <summary>
    /// Per-request state, overwritten by each ProcessMetadata. Only the Ready behaviour matches
    /// ProcessMetadata, so a second request arriving mid-flow is not handled by any of the later
    /// states.
    /// </summary>
    private Guid _operationId;
    private SelreDorCommand _selreDorCommand;
    private string _sourceMetadataFolder;
    private IActorRef _sender;
    /// <summary>
    /// Ordered list of commands returned on success: valid pre-install dependencies, then the main
    /// command, then valid post-install dependencies.
    /// </summary>
    private Queue<SelreDorCommand> _allCommands = new Queue<SelreDorCommand>();
    /// <summary>
    ///     Constructor
    /// </summary>
    public MetadataManager(
        MetadataOptions options,
        IMetadataActorFactory actorFactory,
        IDirectory directoryAccess,
        IFile fileAccess,
        IMetadataMapper metadataMapper,
        IRequiredActor<FileHashValidator> checksumValidator)
    {
        // checksumValidator is used without a null check; it is dereferenced on the next lines.
        ArgumentNullException.ThrowIfNull(options);
        ArgumentNullException.ThrowIfNull(actorFactory);
        ArgumentNullException.ThrowIfNull(directoryAccess);
        ArgumentNullException.ThrowIfNull(fileAccess);
        ArgumentNullException.ThrowIfNull(metadataMapper);

        _options = options;
        _actorFactory = actorFactory;
        _directoryAccess = directoryAccess;
        _fileAccess = fileAccess;
        _metadataMapper = metadataMapper;
        // Resolves the registered hash validator once, blocking the constructor until the
        // reference is available. It is shared rather than created per request, so no handler
        // stops it.
        _hashValidator = checksumValidator.GetAsync().GetAwaiter().GetResult();
        _log = Context.GetLogger();

        // Start in Ready so the first message accepted is a ProcessMetadata.
        Become(Ready);
    }

    /// <summary>
    ///     Creates have <see cref="Props"/>.
    /// </summary>
    public static Props CreateProps(MetadataOptions options,
        IMetadataActorFactory actorFactory,
        IDirectory directoryAccess,
        IFile fileAccess,
        IMetadataMapper metadataMapper,
        IRequiredActor<FileHashValidator> checksumValidator)
    {
        // Akka matches these arguments to the constructor when each instance is created, so their
        // order and types must stay in line with the constructor's parameters.
        return Props.Create<MetadataManager>(options,
            actorFactory,
            directoryAccess,
            fileAccess,
            metadataMapper,
            checksumValidator);
    }

    /// <inheritdoc />
    protected override void PreRestart(Exception reason, object message)
    {
        // Report back to the installation that it all went wrong
        if (message is MessageIdentifiable<Guid> msg)
        {
            // When a handler throws, the parent, not the stored requester, receives an UNKNOWN
            // MetadataUpdated, and only if the failing message carries a correlation id. After the
            // restart a fresh instance starts in Ready with empty state.
            var failedEvent = new MetadataUpdated(msg.CorrelationId, MetadataUpdateStatus.UNKNOWN);
            Context.Parent.Tell(failedEvent);
        }

        // Akka's default PreRestart stops all child step actors and runs PostStop.
        base.PreRestart(reason, message);
    }

    private void Ready()
    {
        Receive<ProcessMetadata>(msg =>
        {
            // Record the requester now, because later replies come from child actors and Sender
            // will no longer point at it.
            _log.ReceiveMessageInfo(Name, msg, Sender);

            _sender = Sender;
            _operationId = msg.CorrelationId;
            _selreDorCommand = msg.Command;
            // Holds the literal text "no path" until a successful extraction overwrites it.
            // Failure paths before extraction never read it.
            _sourceMetadataFolder = "no path";

            // Invoke MetadataDownloader and wait for response
            var metadataDownloader = _actorFactory.CreateActor("MetadataDownloader", Context);
            // The download goes into the configured working folder, which ReportMetadataProcessed
            // deletes at the end of every path.
            var download = new DownloadMetadata(msg.CorrelationId,
                _selreDorCommand.MetadataRepository,
                _options.WorkingFolder,
                _options.DownloadTimeout);
            metadataDownloader.Tell(download);

            // Configure handling of response from MetadataDownloader
            Become(DownloadingMetadata);
        });
    }

    private void DownloadingMetadata()
    {
        // The two handlers split on Status.Success, so each download reply matches exactly one of
        // them. The failure status is converted to MetadataProcessedStatus and passed straight
        // back.
        Receive<MetadataDownloaded>(msg => !msg.Status.Success, msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);

            // Download failed -> Stop downloader
            Context.Stop(Sender);

            // Inform requester
            ReportMetadataProcessed((MetadataProcessedStatus)msg.Status);
        });
        Receive<MetadataDownloaded>(msg => msg.Status.Success, msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);

            // Download succeeded -> Stop downloader
            Context.Stop(Sender);

            // Invoke MetadataChecksumValidator and wait for response
            Become(ValidatingChecksum);
            // The hash is checked against the SHA-256 value from the original command. The
            // downloaded file's path is taken from the reply, not from the working folder.
            var checksumValidation = new ValidateFileHash(msg.CorrelationId, _selreDorCommand.MetadataFileSHA256, msg.FullFilePath);
            _hashValidator.Tell(checksumValidation);
        });
    }

    private void ValidatingChecksum()
    {
        // Unlike the other steps, this reply comes from the shared validator, so nothing is
        // stopped here.
        Receive<FileHashValidated>(msg => msg.Valid, msg =>
        {
            // Checksum OK -> Invoke MetadataExtractor and wait for response
            var metadataExtractor = _actorFactory.CreateActor("MetadataExtractor", Context);
            var extraction = new ExtractMetadata(msg.CorrelationId, msg.FullFilePath, _options.WorkingFolder, _selreDorCommand.ComponentName);
            metadataExtractor.Tell(extraction);

            // Configure handling of response from MetadataExtractor
            Become(ExtractingMetadata);
        });
        // A hash mismatch is reported as corrupted content, the same status used for a failed
        // integrity check.
        Receive<FileHashValidated>(msg => !msg.Valid, msg =>
        {
            // Checksum NOK -> Reject flow
            ReportMetadataProcessed(MetadataProcessedStatus.EXTRACTION_CONTENT_CORRUPTED_FAILURE);
        });
    }

    private void ExtractingMetadata()
    {
        Receive<MetadataExtracted>(msg => !msg.Status.Success, msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);

            // Extraction failed -> Stop extractor
            Context.Stop(Sender);

            // Inform requester
            ReportMetadataProcessed((MetadataProcessedStatus)msg.Status);
        });
        Receive<MetadataExtracted>(msg => msg.Status.Success, msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);
            // Every later step uses this extraction directory: integrity validation, component
            // validation, the dependency lookups and the updater.
            _sourceMetadataFolder = msg.ExtractionDirectory;

            // Extraction succeeded -> Stop extractor
            Context.Stop(Sender);

            // Invoke MetadataIntegrityValidator and wait for response
            var integrityValidator = _actorFactory.CreateActor("MetadataIntegrityValidator", Context);
            var request = new ValidateMetadataIntegrity(msg.CorrelationId, _sourceMetadataFolder);
            integrityValidator.Tell(request);

            // Configure handling of response from MetadataIntegrityValidator
            Become(ValidatingMetadataIntegrity);
        });
    }

    private void ValidatingMetadataIntegrity()
    {
        // Akka tries handlers in registration order, so this order matters. With an empty Ok map
        // (and no error), the first predicate is false because Any is false, and the second
        // matches first. The third would also match, since All is true on an empty set, but it is
        // never reached. So an empty map gives missing-metadata, while {a:true, b:false} gives
        // corrupted-content.
        Receive<MetadataIntegrityValidated>(msg => msg.Outcome.IsError || msg.Outcome.Ok.Values.Any(valid => !valid),
            msg =>
            {
                _log.ReceiveMessageInfo(Name, msg, Sender);

                // Integrity validation failed -> Stop validator
                Context.Stop(Sender);

                // Inform requester
                ReportMetadataProcessed(MetadataProcessedStatus.EXTRACTION_CONTENT_CORRUPTED_FAILURE);
            });
        Receive<MetadataIntegrityValidated>(msg => !msg.Outcome.Ok.Values.Any(), msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);

            // Integrity validation failed -> Stop validator
            Context.Stop(Sender);

            // Inform requester
            ReportMetadataProcessed(MetadataProcessedStatus.EXTRACTION_MISSING_METADATA_FAILURE);
        });
        Receive<MetadataIntegrityValidated>(msg => msg.Outcome.Ok.Values.All(valid => valid), msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);

            // Integrity validation succeeded -> Stop validator
            Context.Stop(Sender);

            // Invoke ComponentMetadataValidator and wait for response
            Become(MappingComponent);
            var componentValidator = _actorFactory.CreateActor("ComponentMetadataValidator", Context);
            var componentRequest = new ValidateComponentMetadata(msg.CorrelationId,
                _selreDorCommand.ComponentName,
                _selreDorCommand,
                _sourceMetadataFolder);
            componentValidator.Tell(componentRequest);
        });
    }

    private void MappingComponent()
    {
        Receive<ComponentMetadataValidated>(msg => msg.Outcome.IsError, msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);

            // Component metadata validation failed -> Stop validator
            Context.Stop(Sender);

            // Inform requester
            ReportMetadataProcessed((MetadataProcessedStatus)msg.Outcome.Error);
        });
        Receive<ComponentMetadataValidated>(msg => msg.Outcome.IsOk, msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);

            // Component metadata validation succeeded -> Stop validator
            Context.Stop(Sender);

            // Continue with the validated command from the outcome rather than the incoming one.
            // The queue is rebuilt so the result holds only this request's commands.
            _selreDorCommand = msg.Outcome.Ok;
            _allCommands = new Queue<SelreDorCommand>();
            _allCommands.Enqueue(_selreDorCommand);
            // Prepare the Dependency validation
            var preDepends = _metadataMapper.GetMetadataValue(msg.CorrelationId, _selreDorCommand.ComponentName, "PreInstallDepends", _sourceMetadataFolder);
            if(preDepends == null)
            {
                _log.Debug("No Pre-Dependencies found.");
                ProcessingPostInstallDependencies(msg.CorrelationId);
                return;
            }

            // Invoke DependenciesMetadataManager and wait for response
            Become(MappingPreInstallDependencies);
            // Dependencies are separated by "*", so "A*B" gives ["A","B"]. Empty entries are kept,
            // so "A**B" gives ["A","","B"].
            var dependentActors = preDepends.Split("*");
            var deps = new List<string>(dependentActors);
            var dependenciesManager = _actorFactory.CreateActor("DependenciesMetadataManager", Context);
            var dependenciesRequest = new ValidateDependenciesMetadata(msg.CorrelationId,
                deps,
                _sourceMetadataFolder,
                _selreDorCommand);
            dependenciesManager.Tell(dependenciesRequest);
        });
    }

    private void MappingPreInstallDependencies()
    {
        Receive<DependenciesMetadataValidated>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender, nameof(MappingPreInstallDependencies));

            // Dependencies metadata validation done -> Stop validator
            Context.Stop(Sender);

            // Dependencies whose validation failed are left out and do not change the final
            // status. With pre-dependencies X, Y valid and Z failed, the queue becomes X, Y, then
            // the main command.
            var validCommands = msg.Validations
                .ToList()
                .FindAll(validation => validation.Outcome.IsOk)
                .Select(validation => validation.Outcome.Ok);


            _log.Debug("Commands: " + validCommands.Count().ToString());
            _allCommands = new Queue<SelreDorCommand>(validCommands);
            _allCommands.Enqueue(_selreDorCommand);
            _log.Debug("Commands: " + _allCommands?.ToString());

            // Post-install handling runs in both cases, after mapping pre-dependencies or when
            // there are none.
            ProcessingPostInstallDependencies(msg.CorrelationId);
        });
    }

    private void MappingPostInstallDependencies()
    {
        Receive<DependenciesMetadataValidated>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender, nameof(MappingPostInstallDependencies));
            Context.Stop(Sender);
            _log.Debug("Validations: " + msg.Validations.Count().ToString());

            // Valid post-install commands go after the main command. For example, X, Y, main plus
            // a valid P gives X, Y, main, P.
            msg.Validations
                .ToList()
                .FindAll(validation => validation.Outcome.IsOk)
                .Select(validation => validation.Outcome.Ok)
                .ForEach(command => _allCommands.Enqueue(command));

            // Both ways of finishing the dependency steps end in the same update step.
            StartUpdating(msg.CorrelationId);
        });
    }

    private void UpdatingMetadata()
    {
        Receive<MetadataUpdated>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);

            // Update done -> Stop updater
            Context.Stop(Sender);

            // Only this success path reports the whole queue. Earlier failures report just the
            // single current command through the default.
            ReportMetadataProcessed((MetadataProcessedStatus)msg.Status, _allCommands);
        }
        );
    }

    private void ReportMetadataProcessed(MetadataProcessedStatus status, IEnumerable<SelreDorCommand>? commands = null)
    {
        // When no list is given, the result carries only the current command.
        commands ??= new[] { _selreDorCommand };
        // Tell back to requester the outcome
        var result = new MetadataProcessed(_operationId, commands, status);
        // Reply to the requester saved at ProcessMetadata, tagged with that request's correlation
        // id.
        _sender.Tell(result);

        // Switch back to Ready before cleanup, so the actor can accept the next request even
        // though the reply has already gone out.
        Become(Ready);

        // Clean up -> Get rid of working data folder
        if (_directoryAccess.Exists(_options.WorkingFolder))
        {
            // The working folder and everything in it (download and extraction) is deleted
            // recursively. Because the result is already sent, an exception here triggers
            // PreRestart after the requester has its outcome.
            _directoryAccess.Delete(_options.WorkingFolder, true);
        }
    }

    private void ProcessingPostInstallDependencies(Guid CorrelationId)
    {
        // The lookup uses the main command's component name and extracted folder, with the same
        // null-means-none rule as the pre-install lookup.
        var postDepends = _metadataMapper.GetMetadataValue(CorrelationId, _selreDorCommand.ComponentName, "PostInstallDepends", _sourceMetadataFolder);
        if (postDepends == null)
        {
            _log.Debug("No Post-Dependencies found.");
            // Invoke MetadataUpdater and wait for response
            StartUpdating(CorrelationId);
            return;
        }

        // Invoke DependenciesMetadataManager and wait for response
        Become(MappingPostInstallDependencies);
        var dependentActors = postDepends.Split("*");
        var deps = new List<string>(dependentActors);
        var dependenciesManager = _actorFactory.CreateActor("DependenciesMetadataManager", Context);
        var dependenciesRequest = new ValidateDependenciesMetadata(CorrelationId,
            deps,
            _sourceMetadataFolder,
            _selreDorCommand);
        dependenciesManager.Tell(dependenciesRequest);
    }

    private void StartUpdating(Guid CorrelationId)
    {
        // Invoke MetadataUpdater and wait for response
        var metadataUpdater = _actorFactory.CreateActor("MetadataUpdater", Context);
        // The update is sent for the main command's component and repository only. Dependency
        // commands appear only in the reported list.
        var request = new UpdateMetadata(CorrelationId,
            _selreDorCommand.ComponentName,
            _selreDorCommand.MetadataRepository,
            _sourceMetadataFolder);
        metadataUpdater.Tell(request);

        // Configure handling of response from MetadataUpdater
        Become(UpdatingMetadata);
    }
}
