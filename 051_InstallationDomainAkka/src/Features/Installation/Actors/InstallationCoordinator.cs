/*
 * Runs a multi-phase install as an actor state machine. A SelreDorCommand received in Ready
 * triggers a chain of child actors: metadata processing, command validation, binary download, a
 * hash check through a shared validator, and then one executor per queued command. Each Become
 * swaps the handler set, so only the replies expected in the current phase are processed. The
 * fields _sender, _selreDorCommand, _allCommands and _executedCommands carry state from one phase
 * to the next. Executed and remaining commands are persisted before each command runs, and a
 * ContinueInstallation message can resume execution from that saved state.
 */
using Akka.Actor;
using Akka.Cluster.Tools.PublishSubscribe;
using Akka.Event;
using Akka.Hosting;
using Ixdalin.Foundation.Collections.Generic;
using InstallationDomain.Akka.Features.Binaries.Messages.Commands;
using InstallationDomain.Akka.Features.Binaries.Messages.Events;
using InstallationDomain.Akka.Features.Hashing.Actors;
using InstallationDomain.Akka.Features.Hashing.Messages.Commands;
using InstallationDomain.Akka.Features.Hashing.Messages.Events;
using InstallationDomain.Akka.Features.Installation.Configurations;
using InstallationDomain.Akka.Features.Installation.DTO;
using InstallationDomain.Akka.Features.Installation.Messages.Commands;
using InstallationDomain.Akka.Features.Installation.Messages.Events;
using InstallationDomain.Akka.Features.Installation.Services.Contract;
using InstallationDomain.Akka.Features.Metadata.Configurations;
using InstallationDomain.Akka.Features.Metadata.Messages.Commands;
using InstallationDomain.Akka.Features.Metadata.Messages.Events;
using InstallationDomain.Akka.Features.SoftwareComponents.Messages.Commands;
using InstallationDomain.Akka.Features.SoftwareComponents.Messages.Events;
using InstallationDomain.Akka.Services.Contract;
using System.IO;
using static InstallationDomain.Akka.Extensions.LoggingAdapterExtension;

namespace InstallationDomain.Akka.Features.Installation.Actors;

/// <summary>
/// Drives one installation at a time through these states: metadata, command validation, binary
/// download, hash check, then running each command in turn. Every outcome is published through the
/// pub-sub mediator and answered to the sender as a SelreDorCommandProcessed.
/// </summary>
internal sealed class InstallationCoordinator : ReceiveActor
{
    /// <summary>
    /// Set once in the constructor; every status update is published through this mediator rather
    /// than to a fixed subscriber.
    /// </summary>
    readonly ILoggingAdapter _log;
    readonly IActorRef _mediator;

    readonly InstallationOptions _installationOptions;
    readonly global::InstallationDomain.Akka.Features.Metadata.Configurations.MetadataOptions _metadataOptions;
    readonly IInstallationActorFactory _actorFactory;
    readonly IDataPersistance _dataPersistence;
    /// <summary>
    /// Resolved once at construction and shared with other users of the validator; its replies
    /// arrive as FileHashValidated while in ValidatingBinariesHash.
    /// </summary>
    readonly IActorRef _hashValidator;

    public const string Name = nameof(InstallationCoordinator);

    /// <summary>
    /// Requester of the current installation; every final SelreDorCommandProcessed reply goes here,
    /// not to the parent.
    /// </summary>
    IActorRef? _sender;
    /// <summary>
    /// Main command of the current installation. Later phases may replace it with the copy returned
    /// by metadata or validation.
    /// </summary>
    SelreDorCommand? _selreDorCommand;
    /// <summary>
    /// Command most recently handed to an executor, so a failure report can name the component that
    /// was running.
    /// </summary>
    SelreDorCommand? _selreDorCommandUnderExecution;
    /// <summary>
    /// Commands still to run. It is replaced by the metadata result, then the validated subset,
    /// then the copies carrying per-command timeouts.
    /// </summary>
    Queue<SelreDorCommand> _allCommands = new();
    List<SelreDorCommand> _executedCommands = new();
    IActorRef? _installationActor;
    /// <summary>
    /// Commands whose name and version match an entry in MetadataOptions.SkipHashValidations; they
    /// are excluded from hash checking.
    /// </summary>
    IEnumerable<SelreDorCommand> _skipHashValidations = Array.Empty<SelreDorCommand>();
    /// <summary>
    /// Maps a file path to its hash result. TryAdd keeps the first result for a path, so a repeated
    /// path adds nothing to the count.
    /// </summary>
    Dictionary<string, bool>? _hashValidations;

    public InstallationCoordinator(InstallationOptions installationOptions, global::InstallationDomain.Akka.Features.Metadata.Configurations.MetadataOptions metadataOptions, IInstallationActorFactory actorFactory, IDataPersistance dataPersistence, IRequiredActor<FileHashValidator> hashValidator)
    {
        ArgumentNullException.ThrowIfNull(installationOptions, nameof(installationOptions));
        ArgumentNullException.ThrowIfNull(metadataOptions, nameof(metadataOptions));
        ArgumentNullException.ThrowIfNull(actorFactory, nameof(actorFactory));
        ArgumentNullException.ThrowIfNull(dataPersistence, nameof(dataPersistence));
        ArgumentNullException.ThrowIfNull(hashValidator, nameof(hashValidator));

        _installationOptions = installationOptions;
        _metadataOptions = metadataOptions;
        _actorFactory = actorFactory;
        _dataPersistence = dataPersistence;
        // Blocks the constructor until the required actor reference is available, so
        // _hashValidator is never null afterwards.
        _hashValidator = hashValidator.GetAsync().GetAwaiter().GetResult();

        _log = Logging.GetLogger(Context);
        _mediator = DistributedPubSub.Get(Context.System).Mediator;

        Become(Ready);
    }

    public static Props CreateProps(InstallationOptions installationOptions, global::InstallationDomain.Akka.Features.Metadata.Configurations.MetadataOptions metadataOptions, IInstallationActorFactory actorFactory, IDataPersistance dataPersistence, IRequiredActor<FileHashValidator> hashValidator)
    {
        return Props.Create<InstallationCoordinator>(installationOptions, metadataOptions, actorFactory, dataPersistence, hashValidator);
    }

    /// <summary>
    /// Before a restart, the parent (not _sender) is told the installation failed, and UNKNOWN is
    /// published at 100 percent.
    /// </summary>
    protected override void PreRestart(Exception reason, object message)
    {
        Context.Parent.Tell(new SelreDorCommandProcessed(_selreDorCommand!.CorrelationId, reason));
        PublishOperationStatus(InstallationStatus.UNKNOWN, _selreDorCommand, 100);

        base.PreRestart(reason, message);
    }

    /// <summary>
    /// Idle state. It accepts a fresh command, or a ContinueInstallation that skips straight to
    /// execution.
    /// </summary>
    void Ready()
    {
        Receive<SelreDorCommand>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);

            _sender = Sender;
            // A zero timeout is replaced by the configured default before validation, so the range
            // check applies to the default.
            _selreDorCommand = TrySetDefaultTimeout(msg);

            // Rejected commands are answered right away and the actor stays in Ready.
            if (!IsValidCommand(_selreDorCommand))
            {
                InstallationStatus status = InstallationStatus.COMMAND_ERROR;
                PublishOperationStatus(status, msg, 100);

                SelreDorCommandProcessed commandProcessed = new(_selreDorCommand!.CorrelationId, new Exception(status.Name));
                _sender.Tell(commandProcessed);

                return;
            }

            // Resets the per-installation state, because the same actor instance handles
            // successive installations.
            _allCommands = new();
            _executedCommands = new();
            _hashValidations = new();

            // While busy, this actor handles only the current phase's replies. A new SelreDorCommand
            // is not handled until it returns to Ready.
            Become(ProcessingMetadata);

            PublishOperationStatus(InstallationStatus.PROCESS_METADATA, _selreDorCommand, 5);
            // A new metadata child is created for each installation; it is stopped when its reply
            // arrives.
            IActorRef metadataManager = _actorFactory.CreateActor("MetadataManager", Context);
            ProcessMetadata command = new(msg.CorrelationId, _selreDorCommand);

            metadataManager.Tell(command);
        });

        Receive<ContinueInstallation>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);
            _sender = Sender;
            _selreDorCommand = msg.MainCommand;

            // Restores the executed list from persistence, while the remaining commands come from
            // the message itself.
            if (_dataPersistence.TryGetExecutedCommands(out var command, out IEnumerable<SelreDorCommand>? executedCommands))
            {
                _executedCommands = executedCommands.ToList();
            }

            _allCommands = new(msg.Commands);
            // The receive timeout is the sum of all remaining command timeouts; for example, three
            // commands of 60 s give 180 s.
            double totalTimeout = _allCommands.Sum(command => command.Timeout.TotalSeconds);
            SetReceiveTimeout(TimeSpan.FromSeconds(totalTimeout));

            Become(ExecutingCommand);
            TryExecuteNextCommand();
        });
    }

    void ProcessingMetadata()
    {
        // The two MetadataProcessed handlers are split by their Success predicate, so exactly one
        // of them handles any given reply.
        Receive<MetadataProcessed>(msg => !msg.Status.Success, msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);

            // Stops the child that replied, since each phase child serves a single request.
            Context.Stop(Sender);
            Become(Ready);

            PublishOperationStatus((InstallationStatus)msg.Status, _selreDorCommand, 100);
            SelreDorCommandProcessed commandProcessed = new(_selreDorCommand!.CorrelationId, new Exception(msg.Status.Name));
            _sender.Tell(commandProcessed);
        });

        Receive<MetadataProcessed>(msg => msg.Status.Success, msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);

            Context.Stop(Sender);
            if (!msg.Commands.Any())
            {
                _log.Warning("No Install Commands");

                InstallationStatus status = InstallationStatus.COMMAND_ERROR;

                Become(Ready);
                PublishOperationStatus(status, _selreDorCommand!, 100);
                SelreDorCommandProcessed commandProcessed = new(_selreDorCommand!.CorrelationId, new Exception(status.Name));
                _sender!.Tell(commandProcessed);

                return;
            }

            // Swaps in the metadata's entry for the main component, if one exists, so later phases
            // use its enriched fields.
            _selreDorCommand = msg.Commands.ToList().Find(command => command.ComponentName.Equals(_selreDorCommand!.ComponentName)) ?? _selreDorCommand;
            _allCommands = new(msg.Commands);

            Become(ValidatingCommands);

            IActorRef installCommandsValidator = _actorFactory.CreateActor("InstallCommandsValidationCoordinator", Context);
            ValidateInstallCommands validateInstallCommands = new(msg.CorrelationId, _allCommands);

            installCommandsValidator.Tell(validateInstallCommands);
        });
    }

    void ValidatingCommands()
    {
        Receive<InstallCommandsValidated>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);
            Context.Stop(Sender);

            if (!msg.Validations.Any())
            {
                _log.Warning("No Install Commands validated");

                InstallationStatus status = InstallationStatus.COMMAND_ERROR;
                Become(Ready);
                PublishOperationStatus(status, _selreDorCommand!, 100);
                SelreDorCommandProcessed commandProcessed = new(_selreDorCommand!.CorrelationId, new Exception(status.Name));
                _sender!.Tell(commandProcessed);

                return;
            }

            // Rejects the whole installation if the main component was not validated, or if any
            // component, even a dependency, has invalid metadata.
            if (!msg.Validations.Any(validation => validation.ComponentName.Equals(_selreDorCommand!.ComponentName)) ||
                msg.Validations.Any(validation => validation.Status.Equals(SelreDorCommandStatus.METADATA_INVALID)))
            {
                InstallationStatus status = InstallationStatus.COMMAND_ERROR;

                Become(Ready);
                PublishOperationStatus(status, _selreDorCommand!, 100);
                SelreDorCommandProcessed commandProcessed = new(_selreDorCommand!.CorrelationId, new Exception(status.Name));
                _sender!.Tell(commandProcessed);

                return;
            }

            // The null-forgiving operator is backed by the check above, which guarantees a
            // validation for the main component.
            InstallCommandValidated installValidation = msg.Validations.ToList().Find(pc => pc.ComponentName.Equals(_selreDorCommand!.ComponentName))!;
            if (!installValidation.Status.Success)
            {
                Become(Ready);
                PublishOperationStatus((InstallationStatus)installValidation.Status, _selreDorCommand!, 100);
                SelreDorCommandProcessed commandProcessed = new(_selreDorCommand!.CorrelationId, new Exception(installValidation.Status.Name));
                _sender.Tell(commandProcessed);

                return;
            }

            _selreDorCommand = installValidation.Command;
            // Only commands whose validation succeeded go on to download; the others are dropped
            // without a reply.
            _allCommands = new(msg.Validations.ToList().Where(validation => validation.Status.Success).Select(validation => validation.Command));

            Become(DownloadBinaries);

            IActorRef binariesDownloader = _actorFactory.CreateActor("BinariesDownloader", Context);
            List<BinaryToDownload> binariesToDownload = new();
            foreach (SelreDorCommand command in _allCommands!)
            {
                // Builds one download source per command from its destination folder. For a
                // destination ending in tool/2.1 with BinariesRepository set, the source is that
                // repository joined with tool and 2.1. Without it, the last segment of the main
                // command's MetadataRepository is replaced by 2.1.
                string metadataName = command.MetadataRepository.Split('/', '\\').Last();
                DirectoryInfo di = new(command.BinariesDestination);
                string installationUrl = !string.IsNullOrWhiteSpace(_selreDorCommand.BinariesRepository) ?
                    Path.Join(_selreDorCommand.BinariesRepository, di.Parent!.Name, di.Name) :
                    _selreDorCommand.MetadataRepository.Replace(metadataName, di.Name);
                binariesToDownload.Add(new(installationUrl, di.Parent, command.ComponentName));
            }

            binariesDownloader.Tell(new DownloadBinaries(_selreDorCommand.CorrelationId, binariesToDownload, _selreDorCommand.Timeout));
        });
    }

    void DownloadBinaries()
    {
        Receive<BinariesProgressChanged>(msg =>
        {
            // Links the progress event back to its command by comparing the destination's full
            // path with the command's BinariesDestination string.
            SelreDorCommand? command = _allCommands.FirstOrDefault(x => x.BinariesDestination.Equals(msg.Destination.FullName));
            short componentProgress = Convert.ToInt16(msg.GlobalProgress);
            // Maps download progress 0 to 100 onto the overall 5 to 50 band; for example, 60 gives
            // 60*45/100 + 5 = 32.
            int percentageToShow = (componentProgress * 45) / 100 + 5;
            PublishOperationStatus(InstallationStatus.DOWNLOADING_BINARIES, _selreDorCommand!, command!, percentageToShow, msg.SizeInMB, componentProgress, Convert.ToInt16(msg.Progress));
        });

        Receive<BinariesDownloaded>(msg =>
        {
            Context.Stop(Sender);
            _log.Info($"Binaries downloaded > Status: {msg.Status}");

            // A failed download for any single component ends the whole installation with
            // BINARIES_DOWNLOAD_ERROR.
            if (!DownloadStatus.SUCCESS.Equals(msg.Status))
            {
                SelreDorCommand? command = _allCommands.FirstOrDefault(x => x.ComponentName.Equals(msg.ComponentName));
                InstallationStatus status = InstallationStatus.BINARIES_DOWNLOAD_ERROR;
                PublishOperationStatus(status, _selreDorCommand!, command!, 100);

                Become(Ready);
                SelreDorCommandProcessed commandProcessed = new(_selreDorCommand!.CorrelationId, new Exception(status.Name));
                _sender!.Tell(commandProcessed);

                return;
            }

            // The state switches before the hash requests are sent, so their replies are handled
            // by HandleFileHashValidated.
            Become(ValidatingBinariesHash);
            _skipHashValidations = _allCommands.Where(command => _metadataOptions.SkipHashValidations
                .Contains(component => component.Name.Equals(command.ComponentName) && component.Version.Equals(command.ComponentVersion))).ToArray();
            _hashValidations = new();
            _allCommands.Except(_skipHashValidations).ForEach(command => _hashValidator.Tell(new ValidateFileHash(msg.CorrelationId, command.BinariesFileSHA256, new DirectoryInfo(command.BinariesDestination).FullName)));
            // If every command is on the skip list, no FileHashValidated reply will ever arrive,
            // so execution starts at once.
            if (!_allCommands.Except(_skipHashValidations).Any())
            {
                StartExecution();
            }
        });
    }

    void ValidatingBinariesHash()
    {
        Receive<FileHashValidated>(HandleFileHashValidated);
    }

    void ExecutingCommand()
    {
        // The receive timeout is an inactivity timer: it fires only if no message arrives within
        // the set span, and it is treated as a failed installation.
        Receive<ReceiveTimeout>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender, _selreDorCommand!.CorrelationId, nameof(ExecutingCommand));
            _log.Info("ReceiveTimeout", nameof(ExecutingCommand));

            // Turns the timer off so it does not fire again once the actor is back in Ready.
            SetReceiveTimeout(null);
            ReportFailedInstallation(new SelreDorCommandProcessed(_selreDorCommand!.CorrelationId, new TimeoutException("Timeout Reached")));
        });

        Receive<SelreDorCommandProcessed>(msg => msg.Outcome.IsError, msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);

            ReportFailedInstallation(msg);
        });

        Receive<SelreDorCommandProcessed>(msg => msg.Outcome.IsOk, msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);

            // Each command gets its own executor, so the finished one is stopped before the next
            // is created.
            if (_installationActor is not null)
            {
                Context.Stop(_installationActor);
            }

            TryExecuteNextCommand();
        });
    }

    /// <summary>
    /// Runs the next queued command, or finishes the installation when the queue is empty.
    /// </summary>
    void TryExecuteNextCommand()
    {
        if (_allCommands.TryDequeue(out var command))
        {
            _selreDorCommandUnderExecution = command;
            // The executed list includes the command now starting, and the saved remaining queue
            // excludes it, so ContinueInstallation can resume after it.
            _executedCommands.Add(command);
            _dataPersistence.SaveExecutedCommands(_selreDorCommand!, _executedCommands);
            _dataPersistence.SaveRemainingCommandsToExecute(_selreDorCommand!, _allCommands);
            _installationActor = _actorFactory.CreateActor("InstallationExecutor", Context);
            _installationActor.Tell(command);

            int totalCommands = _executedCommands.Count + _allCommands.Count;
            // Integer arithmetic spreads the 50 to 100 band over the commands. With 4 commands,
            // 50/4 = 12, so the first reports 50 and the third reports 12*2 + 50 = 74.
            int percentageCalculated = (50 / totalCommands) * (_executedCommands.Count - 1) + 50;
            PublishOperationStatus(InstallationStatus.INSTALLING, _selreDorCommand!, command!, percentageCalculated);

            return;
        }

        // On success, persisted lists and caches are cleared before FINISHED_SUCCESS is published.
        Clean();
        PublishOperationStatus(InstallationStatus.FINISHED_SUCCESS, _selreDorCommand!, 100);
        PublishAllComponentsInstalled();

        // The reply carries the main component's name and command type as the successful outcome.
        CommandInfo commandInfo = new(_selreDorCommand!.ComponentName, _selreDorCommand!.Command);
        SelreDorCommandProcessed commandProcessed = new(_selreDorCommand!.CorrelationId, commandInfo);
        _sender!.Tell(commandProcessed);
        Become(Ready);
    }

    /// <summary>
    /// Shared failure path for an executor error or a timeout. It reports the failure and returns
    /// to Ready.
    /// </summary>
    private void ReportFailedInstallation(SelreDorCommandProcessed msg)
    {
        if (_installationActor is not null)
        {
            Context.Stop(_installationActor);
            // The ongoing operation record is cleared only when an executor was created.
            _dataPersistence.CleanOnGoingOperation();
        }

        // Clean runs here and on success, but not on failures in the metadata, validation,
        // download or hash phases.
        Clean();

        if (_selreDorCommandUnderExecution is not null)
        {
            PublishOperationStatus(InstallationStatus.INSTALLATION_ERROR, _selreDorCommand!, _selreDorCommandUnderExecution, 100);
        }
        else
        {
            PublishOperationStatus(InstallationStatus.INSTALLATION_ERROR, _selreDorCommand!, 100);
        }

        PublishAllComponentsInstalled();
        // Forwards the failure message itself, so the requester receives the executor's error or
        // the timeout exception.
        _sender!.Tell(msg);
        Become(Ready);
    }

    SelreDorCommand TrySetDefaultTimeout(SelreDorCommand msg)
    {
        if (!msg.Timeout.Equals(TimeSpan.Zero))
        {
            return msg;
        }

        // The with expression produces a new command value; the received message is left
        // unchanged.
        var command = msg with { Timeout = _installationOptions.DefaultTimeout };
        return command;
    }

    private bool IsValidCommand(SelreDorCommand msg)
    {
        bool isValidCommandAndUrl = msg.Command.Equals(SelreDorCommandType.install) || msg.Command.Equals(SelreDorCommandType.update);
        // Both timeout bounds are inclusive; a timeout equal to MinimumTimeout or MaximumTimeout
        // passes.
        bool isValidTimeout = TimeSpan.Compare(msg.Timeout, _installationOptions.MaximumTimeout) <= 0 && TimeSpan.Compare(msg.Timeout, _installationOptions.MinimumTimeout) >= 0;

        // Only install and update commands with a non-blank MetadataRepository and a timeout in
        // range are accepted.
        return isValidCommandAndUrl && !string.IsNullOrWhiteSpace(msg.MetadataRepository) && isValidTimeout;
    }

    /// <summary>
    /// Builds an InstallationStatusChanged that names both the main component and the component
    /// concerned, and publishes it on the topic named after that type.
    /// </summary>
    private void PublishOperationStatus(InstallationStatus status, SelreDorCommand mainCommand, SelreDorCommand subCommand, int progress, int? componentSizeInMB = null, int? globalDownloadProgress = null, int? componentDownloadProgress = null)
    {
        ComponentModule mainComponent = new(mainCommand.ComponentName, mainCommand.ComponentVersion, mainCommand.ComponentDisplayName);
        ComponentModule subComponent = new(subCommand.ComponentName, subCommand.ComponentVersion, subCommand.ComponentDisplayName, componentSizeInMB);

        // Download details are attached only when a global progress value is given; the component
        // progress is then expected as well.
        DownloadProgress? downloadProgress = globalDownloadProgress.HasValue ? new(componentDownloadProgress!.Value, globalDownloadProgress.Value) : null;
        InstallationStatusChanged installationStatus = new(mainCommand.CorrelationId, mainCommand.OperationCorrelationId, status, mainComponent, subComponent, progress, mainCommand.Timeout, downloadProgress);

        _mediator.Tell(new Publish(nameof(InstallationStatusChanged), installationStatus));
    }

    private void PublishOperationStatus(InstallationStatus status, SelreDorCommand mainCommand, int progress)
    {
        // Status about the installation as a whole uses the main command as its own subcomponent.
        PublishOperationStatus(status, mainCommand, mainCommand, progress);
    }

    private void PublishAllComponentsInstalled()
    {
        // A fresh Guid on each publish gives every collection request its own identifier.
        CollectComponentsInstalled collectComponents = new(Guid.NewGuid());
        _mediator.Tell(new Publish(CollectComponentsInstalled.TOPIC, collectComponents));
    }

    void Clean()
    {
        // Clears both persisted command lists and the service and repository cache folders named
        // in MetadataOptions.
        _dataPersistence!.CleanExecutedCommands();
        _dataPersistence!.CleanRemainingCommandsToExecute();
        _dataPersistence!.CleanFolder(_metadataOptions.ServiceCache);
        _dataPersistence!.CleanFolder(_metadataOptions.RepositoryCache);
    }

    void HandleFileHashValidated(FileHashValidated msg)
    {
        _hashValidations!.TryAdd(msg.FullFilePath, msg.Valid);
        _log.Info($"Correct Hash for {msg.FullFilePath}: {msg.Valid}");

        // Waits until one result has arrived for each non-skipped command before deciding.
        if (!_allCommands.Except(_skipHashValidations).Count().Equals(_hashValidations.Count))
        {
            return;
        }

        // A single failed hash rejects the whole installation with BINARIES_HASH_ERROR.
        if (_hashValidations.Values.Any(valid => !valid))
        {
            InstallationStatus status = InstallationStatus.BINARIES_HASH_ERROR;
            PublishOperationStatus(status, _selreDorCommand!, 100);

            Become(Ready);
            SelreDorCommandProcessed commandProcessed = new(_selreDorCommand!.CorrelationId, new Exception(status.Name));
            _sender!.Tell(commandProcessed);

            return;
        }

        StartExecution();
    }

    void StartExecution()
    {
        Become(ExecutingCommand);
        _log.Info($"Original timeout: {_selreDorCommand!.Timeout}");

        // Splits the main timeout evenly across the queued commands; for example, 10 minutes over
        // 4 commands gives each one 2.5 minutes.
        TimeSpan timeoutPerCommand = _selreDorCommand.Timeout.Divide(_allCommands.Count);
        Queue<SelreDorCommand> commands = new(_allCommands);
        _allCommands = new();
        // Rebuilds the queue with copies that carry the per-command timeout, keeping the original
        // order.
        while (commands.TryDequeue(out var command))
        {
            SelreDorCommand commandWithTimeout = command with { Timeout = timeoutPerCommand };
            _allCommands.Enqueue(commandWithTimeout);
        }

        TryExecuteNextCommand();
        _log.Info($"Set timeout: {_selreDorCommand.Timeout}");
        // The inactivity timer is set to the full main timeout, not to the per-command share.
        SetReceiveTimeout(_selreDorCommand.Timeout);
    }
}
