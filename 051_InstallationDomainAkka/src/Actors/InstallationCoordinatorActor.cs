/*
 * Runs one installation or update request at a time as a chain of child actors, switching handlers
 * with Become: metadata update, command validation, pre- and post-install dependency mapping, then
 * sequential execution of a command queue. Each child's reply is handled by the state that created
 * it, and that child is stopped before the next step. The requester, main command, queue and child
 * references are fields shared by all states and reset by each new request. Progress goes out on
 * the cluster pub-sub mediator, the remaining queue is persisted before each command, and
 * ContinueInstallation resumes a stored queue straight in execution.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using Akka.Actor;
using Akka.Cluster.Tools.PublishSubscribe;
using InstallationDomain.Akka.Messages.Commands;
using InstallationDomain.Akka.Messages.Events;
using Microsoft.Extensions.Options;
using Ixdalin.Foundation;
using InstallationDomain.Akka.Messages.Queries;
using InstallationDomain.Akka.Services.Contract;
using SharedDomain.Messages.Commands;
using SharedDomain.Messages.Events;
using Ixdalin.Foundation.Collections.Generic;
using Ixdalin.Foundation.Akka.LogHandler;
using Akka.Event;
using Logging = Ixdalin.Foundation.Akka.LogHandler.Logging;
using InstallationDomain.Akka.ValueObjects;

namespace InstallationDomain.Akka.Actors;

/// <summary>
///     Installation Coordinator
///     Manager base on Akka.
/// </summary>
public class InstallationCoordinatorActor : ReceiveActor
{
    /// <summary>
    /// Passed to Logging as the source name for every entry this actor logs.
    /// </summary>
    public const string Name = nameof(InstallationCoordinatorActor);
    private readonly ILogging _log;
    /// <summary>
    /// Cluster pub-sub mediator: every status event is published through it, and topic
    /// subscriptions are added in PreStart and removed in PostStop.
    /// </summary>
    private readonly IActorRef _mediator;
    private readonly InstallationOptions        _options;
    private readonly IInstallationActorFactory   _actorFactory;
    private readonly IManifestService            _manifestService;
    private readonly IInstallationPersistance    _installationPersistance;

    /// <summary>
    /// Topics this actor subscribes to for its whole lifetime.
    /// </summary>
    private readonly IEnumerable<string> _topicsSubscribe 
        = new List<string>()
        {
            "ProcessSequenceExecuted"
        };
    
    /// <summary>
    /// State for the single request being processed. It is overwritten by each new SelreDorCommand or
    /// ContinueInstallation.
    /// </summary>
    private Queue<SelreDorCommand>            _allCommands            = new();
    /// <summary>
    /// Requester captured when a request starts. Later messages come from child actors, so Sender
    /// cannot be used for the final reply; every reply goes here.
    /// </summary>
    private IActorRef?                      _sender                 = null;
    /// <summary>
    /// Main command of the request; after validation it is replaced by the validated command, and
    /// its timeout bounds the whole queue.
    /// </summary>
    private SelreDorCommand?                  _selreDorCommand          = null;
    /// <summary>
    /// Step children are created by the factory when their step begins and stopped when their reply
    /// has been handled.
    /// </summary>
    private IActorRef?                      _dependenciesActor      = null;
    private IActorRef?                      _updateMetadataActor    = null;
    private IActorRef?                      _validatorCommandActor  = null;
    /// <summary>
    /// Recreated for each queued command and stopped after each success.
    /// </summary>
    private IActorRef?                      _installationActor      = null;

    public InstallationCoordinatorActor(IOptions<InstallationOptions> options,
                                        IInstallationActorFactory     actorFactory,
                                        IManifestService              manifestService,
                                        IInstallationPersistance      installationPersistance)
    {
        _manifestService        = manifestService.ThrowIfNull(nameof(manifestService));
        _actorFactory           = actorFactory.ThrowIfNull(nameof(actorFactory));
        _installationPersistance= installationPersistance.ThrowIfNull(nameof(installationPersistance));
        _options                = options.Value;
        _log                    = new Logging(Name, Context.GetLogger());
        _mediator               = DistributedPubSub.Get(Context.System).Mediator;

        // Handlers are installed only through Become, so the actor starts in Ready and each later
        // state replaces the whole handler set.
        Become(Ready);
    }

    public static Props CreateProps(IOptions<InstallationOptions> options,
                                    IInstallationActorFactory     actorFactory,
                                    IManifestService              manifestService, 
                                    IInstallationPersistance      installationPersistance)
        => Props.Create<InstallationCoordinatorActor>(options, 
                                                      actorFactory,
                                                      manifestService, 
                                                      installationPersistance);

    /// <summary>
    /// Overrides the base behaviour, so messages no handler in the current state matches, such as a
    /// step result whose Info is neither Ok nor Error, are only logged at Debug level.
    /// </summary>
    protected override void Unhandled(object message) 
        => _log.Debug(message.GetType().Name, $"Message Unhandle");

    protected override void PreStart()
    {
        _log.Debug($"Started.");
        _topicsSubscribe.ForEach(topic 
            => _mediator.Tell(new Subscribe(topic, Self)));
        base.PreStart();
    }

    protected override void PostStop()
    {
        _log.Debug($"Stopped."); 
        _topicsSubscribe.ForEach(topic 
            => _mediator.Tell(new Unsubscribe(topic, Self)));
        base.PostStop();
    }

    /// <summary>
    /// Before a restart, tells the captured requester that the request failed with the exception
    /// that caused it; the restarted instance begins in Ready with fresh fields.
    /// </summary>
    protected override void PreRestart(System.Exception reason, object message)
    {
        _sender.Tell(new SelreDorCommandProcessed(_selreDorCommand!.RequesterId, reason));
        base.PreRestart(reason, message);
    }

    /// <summary>
    ///     Ready Installation Command
    ///     Initial state, wait command requester
    /// </summary>
    private void Ready()
    {
        // Only this state accepts SelreDorCommand. A request that arrives while another is in
        // progress goes to Unhandled and gets no reply.
        Receive<SelreDorCommand>(msg =>
        {
            _log.Info(nameof(SelreDorCommand), $"RequesterId:{msg.RequesterId}");
            ProcessingSelreDorCommand(msg);
        });

        // Resumes a stored sequence: metadata update, validation and dependency mapping are
        // skipped and execution starts with the given main command and remaining commands.
        Receive<ContinueInstallation>(msg =>
        {
            _log.Info(nameof(ContinueInstallation), $"Main Component:{msg.MainCommand.ComponentName}");
            _sender         = Sender;
            _selreDorCommand  = msg.MainCommand;
            _allCommands    = new Queue<SelreDorCommand>(msg.Commands);
            
            // The deadline is rebuilt from the commands' own timeouts rather than the main
            // command's; e.g. three commands of 100 s each give 300 s.
            var timeoutInSeconds =
                        _allCommands
                        .Sum(command => command.Timeout.Duration.TotalSeconds);

            // Akka restarts this timer on every received message, so it fires only after that long
            // passes with no message at all.
            SetReceiveTimeout(TimeSpan.FromSeconds(timeoutInSeconds));

            PublishOperationStatus(InstallationStatus.INSTALLING,
                                   _selreDorCommand.RequesterId,
                                   _selreDorCommand.CorrelationId,
                                   _selreDorCommand.ComponentName,
                                   _selreDorCommand.ComponentVersion);

            // Become comes first because TryExecuteNextCommand calls Become(Ready) when the list
            // is empty, and the last Become wins.
            Become(ExecutingCommand);

            TryExecuteNextCommand();
        });
    }
    /// <summary>
    /// The two predicates split the single UpdatedMetadata type into a failure and a success
    /// branch.
    /// </summary>
    private void UpdatingMetadata()
    {
        Receive<UpdatedMetadata>(msg => msg.Info.IsError,
                                 msg => 
                                 {
                                    _log.Error( nameof(UpdatedMetadata), 
                                                "Failed! " +
                                                $"Component: {_selreDorCommand!.ComponentName} - " +
                                                $"File: {msg.Info.Error.File}");

                                    // The update child is one-shot; the PoisonPill stops it after
                                    // any messages already in its mailbox.
                                    _updateMetadataActor.Tell(PoisonPill.Instance);
                                    
                                    Become(Ready);

                                    // The error code is cast to InstallationStatus, so the
                                    // published status names the specific failure.
                                    PublishOperationStatus((InstallationStatus)msg.Info.Error.ErrorCode,
                                                           _selreDorCommand.RequesterId,
                                                           _selreDorCommand.CorrelationId,
                                                           _selreDorCommand.ComponentName,
                                                           _selreDorCommand.ComponentVersion);

                                    // The requester gets an exception named after the error code.
                                    var reply = new SelreDorCommandProcessed(_selreDorCommand.RequesterId, new System.Exception(msg.Info.Error.ErrorCode.Name));
                                    _sender.Tell(reply);
                                 });

         Receive<UpdatedMetadata>(msg => msg.Info.IsOk,
                                  msg => 
                                  {
                                    _log.Info(  nameof(UpdatedMetadata), 
                                                "Success! " +
                                                $"Component: {_selreDorCommand!.ComponentName}");
                               
                                    _updateMetadataActor.Tell(PoisonPill.Instance);

                                    // The validator's reply arrives after this handler returns, so
                                    // it is handled by ValidatingCommand.
                                    Become(ValidatingCommand);

                                    _validatorCommandActor = _actorFactory.CreateActor(nameof(CommandValidatorActor), Context);

                                    _validatorCommandActor.Tell(new ValidateCommand(_selreDorCommand));
                                });
    }

    /// <summary>
    ///     Validating Command
    /// </summary>
    private void ValidatingCommand()
    {
        Receive<ValidatedCommand>(msg => msg.Info.IsError,
                                  msg => 
                                  {
                                    _log.Error( nameof(ValidatedCommand), 
                                                "Invalid! " +
                                                $"Component: {_selreDorCommand!.ComponentName} - " +
                                                $"Error: {msg.Info.Error.ErrorCode.Name}");

                                    // Context.Stop ends the validator once its current message is
                                    // done.
                                    Context.Stop(_validatorCommandActor!);

                                    Become(Ready);

                                    PublishOperationStatus((InstallationStatus)msg.Info.Error.ErrorCode,
                                                           _selreDorCommand.RequesterId,
                                                           _selreDorCommand.CorrelationId,
                                                           _selreDorCommand.ComponentName,
                                                           _selreDorCommand.ComponentVersion);

                                    var reply = new SelreDorCommandProcessed(_selreDorCommand.RequesterId, new System.Exception(msg.Info.Error.ErrorCode.Name));
                                    _sender.Tell(reply);
                                  });

         Receive<ValidatedCommand>(msg => msg.Info.IsOk,
                                   msg => 
                                   {
                                        _log.Info(  nameof(ValidatedCommand), 
                                                    "Valid! " +
                                                    $"Component: {_selreDorCommand!.ComponentName}");

                                        Context.Stop(_validatorCommandActor!);

                                        // Continues with the command carried in the validation
                                        // result, which replaces the original one.
                                        ProcessingPreInstallDependencies(msg);
                                    });
    }

    private void MappingPreInstallDependencies()
    {
        // Receives the commands the dependencies child built from the PreInstallDepends names.
        Receive<MappedDependencies>( msg => 
                                    {
                                        _log.Info(  nameof(MappedDependencies),
                                                    "Number of Pre-Dependencies that are going to be install: " +
                                                    $"{msg.Commands.Count()}");

                                        Context.Stop(_dependenciesActor!);

                                        // Rebuilds the queue so pre-install dependencies run
                                        // before the main command; the queue seeded in
                                        // ProcessingPreInstallDependencies is dropped, so the main
                                        // command appears once. E.g. pre-dependencies A and B give
                                        // A, B, main.
                                        _allCommands = new Queue<SelreDorCommand>(msg.Commands.ToList());
        
                                        _allCommands.Enqueue(_selreDorCommand!);

                                        // The post-install lookup runs within this same handler
                                        // and may start installing at once.
                                        ProcessingPostInstallDependencies();
                                    });
    }

    private void MappingPostInstallDependencies()
    {
        Receive<MappedDependencies>( msg => 
                                    {
                                        _log.Info(  nameof(MappedDependencies),  
                                                    "Number of Post-Dependencies that are going to be install: " +
                                                    $"{msg.Commands.Count()}");

                                        Context.Stop(_dependenciesActor!);

                                        // Post-install dependencies go after the main command:
                                        // with pre A, B and post C the order becomes A, B, main,
                                        // C.
                                        msg.Commands
                                        .ToList()
                                        .ForEach(command => _allCommands.Enqueue(command));
                                        
                                        StartInstalling();
                                    });
    }

    /// <summary>
    ///     Executing Command
    /// </summary>
    private void ExecutingCommand()
    {
        // Fires when no message has arrived within the receive timeout set by StartInstalling or
        // ContinueInstallation.
        Receive<ReceiveTimeout>(msg =>
        {
            _log.Info(nameof(ReceiveTimeout), $"ExecutingCommand");
            
            // Cleared first so the timer does not fire again after the failure is reported.
            SetReceiveTimeout(null);
            ReportFailedInstallation( new SelreDorCommandProcessed( _selreDorCommand!.RequesterId,
                                                                  new System.TimeoutException("Timeout Reached")));
            
        });
        Receive<SelreDorCommandProcessed>(msg=> msg.Info.IsError,
                                        msg => 
                                        {
                                            _log.Error( nameof(SelreDorCommandProcessed),
                                                        $"RequesterId: {msg.RequesterId}, " +
                                                        $"Error:  {msg.Info.Error}"); 

                                            // The failing result itself is passed on to the
                                            // requester by ReportFailedInstallation.
                                            ReportFailedInstallation(msg);
                                        });
        

        Receive<SelreDorCommandProcessed>(msg=> msg.Info.IsOk,
                                        msg => 
                                        {
                                            _log.Info(  nameof(SelreDorCommandProcessed), 
                                                        $"RequesterId: {msg.RequesterId}, " + 
                                                        $"ComponentName: {msg.Info.Ok.ComponentName}, " + 
                                                        $"CommandType: {msg.Info.Ok.CommandType}");
                                                   
                                            // Each command runs in its own InstallationActor,
                                            // stopped here before TryExecuteNextCommand creates
                                            // the next one.
                                            if(!(_installationActor is null))
                                                Context.Stop(_installationActor);

                                            TryExecuteNextCommand();
                                        });
    }

    /// <summary>
    /// Starts a request: captures the requester, fills in a default timeout, checks the command,
    /// then moves to UpdatingMetadata.
    /// </summary>
    private void ProcessingSelreDorCommand(SelreDorCommand msg)
    {
        _sender         = Sender;
        _selreDorCommand  = TrySetDefaultTimeout(msg);

        // A rejected command gets an immediate reply and a COMMAND_ERROR status, and the actor
        // never leaves Ready.
        if (!IsValidCommand(_selreDorCommand))
        {
            _sender.Tell(new SelreDorCommandProcessed(_selreDorCommand.RequesterId,
                                                    new System.NotSupportedException("Command Type Invalid")));

            PublishOperationStatus(InstallationStatus.COMMAND_ERROR,
                                   msg.RequesterId,
                                   msg.CorrelationId,
                                   _selreDorCommand.ComponentName,
                                   _selreDorCommand.ComponentVersion);
            return;
        }

        // Drops any queue left over from an earlier request.
        _allCommands = new Queue<SelreDorCommand>();

        Become(UpdatingMetadata);

        PublishOperationStatus(InstallationStatus.UPDATE_METADATA,
                               _selreDorCommand.RequesterId,
                               _selreDorCommand.CorrelationId,
                               _selreDorCommand.ComponentName,
                               _selreDorCommand.ComponentVersion);

        // Created through this actor's Context, so it is a child the coordinator can stop.
        _updateMetadataActor = _actorFactory.CreateActor("UpdateMetadataActor", Context);

        var updateMetadata = new UpdateMetadata(_selreDorCommand.RequesterId,
                                                _selreDorCommand.ComponentName,
                                                _selreDorCommand.MetadataRepository);
        _updateMetadataActor.Tell(updateMetadata);
    }

    /// <summary>
    /// Both branches end in ProcessingPostInstallDependencies, either at once or after
    /// MappedDependencies arrives.
    /// </summary>
    private void ProcessingPreInstallDependencies(ValidatedCommand msg)
    {
        _selreDorCommand = msg.Info.Ok.Command;
        // Seeds the queue with the main command for the no-dependency case;
        // MappingPreInstallDependencies rebuilds it otherwise.
        _allCommands.Enqueue(_selreDorCommand);

        var preInstallDepends = _manifestService.GetManifestValue(_selreDorCommand.ComponentName, "PreInstallDepends", Context);

        // Only null means no dependencies; any other value, including an empty string, is sent for
        // mapping.
        if (preInstallDepends is null)
        {
            _log.Debug($"No Dependencies found - {_selreDorCommand.ComponentName}.");
            ProcessingPostInstallDependencies();
            return;
        }

        Become(MappingPreInstallDependencies);

        // Names are separated by '*': "a*b" gives [a, b], a value without '*' gives one name, and
        // an empty string gives one empty name.
        var dependencies = preInstallDepends.Split("*").ToList();

        _dependenciesActor = _actorFactory.CreateActor("DependenciesActor", Context);
        _dependenciesActor.Tell(new MapDependencies(dependencies));
    }

    private void ProcessingPostInstallDependencies()
    {
        // Same lookup as for pre-install dependencies, but a null result goes straight to
        // StartInstalling.
        var postInstallDepends = _manifestService.GetManifestValue(_selreDorCommand!.ComponentName, "PostInstallDepends", Context);

        if (postInstallDepends is null)
        {
            _log.Debug($"No Post Install Dependencies found - {_selreDorCommand.ComponentName}.");
            StartInstalling();
            return;
        }

        Become(MappingPostInstallDependencies);

        var dependencies = postInstallDepends.Split("*").ToList();

        _dependenciesActor = _actorFactory.CreateActor("DependenciesActor", Context);
        _dependenciesActor.Tell(new MapDependencies(dependencies));
    }

    private void TryExecuteNextCommand()
    {
        // Commands run strictly one after another; the next is sent only when the previous one's
        // success reply arrives.
        if (_allCommands.TryDequeue(out var nextCommand))
        {
            // Stored after the dequeue, so the saved list holds only commands not yet started,
            // with the main command; this is the same pair a ContinueInstallation carries.
            _installationPersistance.PersistRemainingCommandsToExecute(_selreDorCommand, _allCommands);
            _installationActor = _actorFactory.CreateActor("InstallationActor", Context);
            _installationActor.Tell(nextCommand);
            return;
        }

        // Empty queue means every command succeeded, so the stored remaining list is removed
        // before success is reported.
        _installationPersistance.CleanRemainingCommandsToExecutePersistance();

        PublishOperationStatus(InstallationStatus.FINISHED_SUCCESS,
                               _selreDorCommand!.RequesterId,
                               _selreDorCommand.CorrelationId,
                               _selreDorCommand.ComponentName,
                               _selreDorCommand.ComponentVersion);

        PublishAllComponentsInstalled();

        // The success reply names the main command's component and command type, not those of its
        // dependencies.
        var reply = new SelreDorCommandProcessed(_selreDorCommand.RequesterId,
                                               _selreDorCommand.ComponentName,
                                               _selreDorCommand.Command);
        _sender.Tell(reply);

        Become(Ready);
    }

    private void ReportFailedInstallation(SelreDorCommandProcessed msg)
    {
        // An InstallationActor exists only once a command has started, so the on-going operation
        // record is cleaned only then.
        if (!(_installationActor is null))
        {
            Context.Stop(_installationActor);
            _installationPersistance.CleanOnGoingOperationPersistance();
        }

        _installationPersistance.CleanRemainingCommandsToExecutePersistance();

        PublishOperationStatus(InstallationStatus.INSTALLATION_ERROR,
                               _selreDorCommand!.RequesterId,
                               _selreDorCommand.CorrelationId,
                               _selreDorCommand.ComponentName,
                               _selreDorCommand.ComponentVersion);

        PublishAllComponentsInstalled();

        // Passes the failing result on unchanged, so the requester sees the failed command's error
        // or the timeout exception.
        _sender.Tell(msg);

        Become(Ready);
    }

    private SelreDorCommand TrySetDefaultTimeout(SelreDorCommand msg)
    {
        // A non-zero timeout is kept as sent.
        if (!msg.Timeout.IsZero)
            return msg;

        // The record copy changes only Timeout to InstallationOptions.DefaultTimeout; validation
        // then checks this default against the configured minimum and maximum.
        return msg with { Timeout = new SharedDomain.Timeout(_options.DefaultTimeout) };
    }

    /// <summary>
    /// Accepts only install or update commands with a non-blank metadata repository and a timeout
    /// that IsInvalidForInstallation does not reject for the configured limits.
    /// </summary>
    private bool IsValidCommand(SelreDorCommand msg)
        => (msg.Command == CommandType.install || msg.Command == CommandType.update)
           && !string.IsNullOrWhiteSpace(msg.MetadataRepository)
           && !msg.Timeout.IsInvalidForInstallation(_options.MinimumTimeout, _options.MaximumTimeout);

    private void StartInstalling()
    {
        PublishOperationStatus(InstallationStatus.INSTALLING,
                               _selreDorCommand!.RequesterId,
                               _selreDorCommand.CorrelationId,
                               _selreDorCommand.ComponentName,
                               _selreDorCommand.ComponentVersion);

        // Set before TryExecuteNextCommand so the first command's reply is handled by
        // ExecutingCommand.
        Become(ExecutingCommand);

        // Each command gets the value DivideBySequenceSize returns for the queue length; a queue
        // of A, B, main, C passes 4.
        var commandTimeout = _selreDorCommand.Timeout.DivideBySequenceSize(_allCommands.Count);

        // Records are immutable, so the queue is rebuilt from copies carrying the per-command
        // timeout.
        var pendingCommands = new Queue<SelreDorCommand>(_allCommands);
        _allCommands = new Queue<SelreDorCommand>();

        while (pendingCommands.TryDequeue(out var command))
            _allCommands.Enqueue(command with { Timeout = commandTimeout });

        // The queue holds at least the main command here, so this call starts the first command
        // rather than finishing.
        TryExecuteNextCommand();

        // The whole sequence gets the main command's full timeout.
        SetReceiveTimeout((TimeSpan)_selreDorCommand.Timeout);
    }

    private void PublishOperationStatus(InstallationStatus status,
                                        Guid               requesterId,
                                        string             correlationId,
                                        string             componentName,
                                        string             componentVersion)
    {
        var statusChanged = new InstallationStatusChanged(correlationId,
                                                          requesterId,
                                                          status,
                                                          new ComponentModule(componentName, componentVersion));

        // Published on the "InstallationStatusChanged" topic, reaching every subscriber of that
        // topic in the cluster.
        _mediator.Tell(new Publish("InstallationStatusChanged", statusChanged));
    }

    private void PublishAllComponentsInstalled()
    {
        // Published at the end of both successful and failed runs.
        var collectComponents = new CollectComponentsInstalled();

        _mediator.Tell(new Publish("CollectComponentsInstalled", collectComponents));
    }
}
