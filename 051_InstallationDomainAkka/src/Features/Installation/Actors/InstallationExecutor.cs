/*
 * Drives one installation command at a time through Akka behaviors and distributed pub-sub. In
 * Ready it stores the command and its sender and publishes a MapCommand. In Mapping it turns the
 * mapped component commands into a process sequence, publishes a persistence request, and then
 * either runs the sequence in a local child actor or publishes it to executor nodes under a timer.
 * Processing either detours through WaitingForHealing, which replays the stored command once, or
 * moves on to Validating, which sends the final SelreDorCommandProcessed. The fields _sender,
 * _selreDorCommand, _processActor and _alreadyHealed carry one command's context between these
 * behaviors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Akka.Actor;
using Akka.Cluster;
using Akka.Cluster.Tools.PublishSubscribe;
using Akka.Event;
using Ixdalin.Foundation;
using Ixdalin.Foundation.Akka.Commands;
using Ixdalin.Foundation.Akka.Events;
using Ixdalin.Foundation.Collections.Generic;
using InstallationDomain.Akka.DTO;
using InstallationDomain.Akka.Extensions;
using InstallationDomain.Akka.Features.Installation.Configurations;
using InstallationDomain.Akka.Features.Installation.DTO;
using InstallationDomain.Akka.Features.Installation.Features.Installation.Messages.Events;
using InstallationDomain.Akka.Features.Installation.Messages.Commands;
using InstallationDomain.Akka.Features.Installation.Messages.Events;
using InstallationDomain.Akka.Features.Installation.Services.Contract;
using InstallationDomain.Akka.Actors;
using InstallationDomain.Akka.Services.Contract;

namespace InstallationDomain.Akka.Features.Installation.Actors;

/// <summary>
/// State machine for one command at a time: Ready, Mapping, Processing, Validating, then back to
/// Ready, with a detour through WaitingForHealing. A SelreDorCommand that arrives outside Ready is
/// not handled.
/// </summary>
public sealed class InstallationExecutor : ReceiveActor, IWithTimers
{
    public const string Name = "InstallationExecutor";
    private readonly ILoggingAdapter _log;
    private readonly IActorRef _mediator;
    private readonly IInstallationActorFactory _actorFactory;
    private readonly IMetadataMapper _metadataMapper;
    private readonly IProcessService _processService;
    private readonly InstallationOptions _options;
    private IActorRef? _sender;
    private SelreDorCommand _selreDorCommand;
    private IActorRef _processActor;
    private bool _alreadyHealed;

    /// <summary>
    /// Subscribed in PreStart and unsubscribed in PostStop, so anything published on these topics
    /// reaches this actor; whether it is handled depends on the current behavior.
    /// </summary>
    private readonly string[] _topicsSubscribe =
    {
        "MappedCommand",
        "ProcessSequenceExecuted",
        InstallationDomain.Akka.Features.Installation.Features.Installation.Messages.Events.ComponentInstallationValidated.TOPIC
    };

    public ITimerScheduler Timers { get; set; }

    public InstallationExecutor(
        InstallationOptions options, 
        IInstallationActorFactory actorFactory,
        IProcessService processService,
        IMetadataMapper metadataMapper)
    {
        ArgumentNullException.ThrowIfNull(options);
        ArgumentNullException.ThrowIfNull(actorFactory);
        ArgumentNullException.ThrowIfNull(processService);
        ArgumentNullException.ThrowIfNull(metadataMapper);
        _options = options;
        _actorFactory = actorFactory;
        _processService = processService;
        _metadataMapper = metadataMapper;
        _mediator = DistributedPubSub.Get(Context.System).Mediator;
        _log = Context.GetLogger();
        // Sets the initial behavior; every later Become replaces the whole set of handlers.
        Become(Ready);
    }

    protected override void PreStart()
    {
        _topicsSubscribe.ForEach(topic =>
        {
            _mediator.Tell(new Subscribe(topic, Self));
        });
        base.PreStart();
    }

    protected override void PostStop()
    {
        _topicsSubscribe.ForEach(topic =>
        {
            _mediator.Tell(new Unsubscribe(topic, Self));
        });
        base.PostStop();
    }

    public static Props CreateProps(
        InstallationOptions options, 
        IInstallationActorFactory actorFactory,
        IProcessService processService,
        IMetadataMapper metadataMapper)
    {
        return Props.Create<InstallationExecutor>(options, actorFactory, processService, metadataMapper);
    }

    private void Ready()
    {
        Receive<SelreDorCommand>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);
            // The requester is kept because Sender changes with each later message (mediator,
            // child actors, timers), while every final reply must go to the original requester.
            _sender = Sender;
            _selreDorCommand = msg;
            Become(Mapping);
            var command = new MapCommand<SelreDorCommand>(
                msg.CorrelationId, 
                _selreDorCommand);
            _mediator.Tell(new Publish("MapCommand", command));
            // Until one healing has completed, a GitHealer child is requested from the factory for
            // each accepted command; once _alreadyHealed is true, none is created.
            if (!_alreadyHealed)
            {
                _actorFactory.CreateActor("GitHealer", Context);
            }
        });
    }

    private void Mapping()
    {
        Receive<MappedCommand<Sequence<ComponentCommand>>>(msg =>
        {
            _log.Info("MappedCommand", "Received Sequence Component Command.");
            var commandsInfo = new List<ComponentSequenceInfo>();
            // Groups commands by distinct component in first-seen order; for messages A, B, A,
            // component A gets a two-command sequence and B a one-command sequence.
            msg.Command.Messages.Select(comp => comp.Component).Distinct().ForEach(component =>
            {
                var commands = msg.Command.Messages.Where(comp => comp.Component == component);
                // The "CliExecutable" metadata may hold several executables joined by "*"; "a*b"
                // becomes ["a","b"], and null or empty gives an empty array.
                var componentCliExecutable = _metadataMapper.GetMetadataValue(
                    msg.CorrelationId, 
                    component, 
                    "CliExecutable");                 
                _log.Debug(
                    "List of executables sequence: " + componentCliExecutable);
                var componentCommand = new ComponentSequenceInfo(
                    component,
                    new Sequence<ComponentCommand>(commands),
                    string.IsNullOrEmpty(componentCliExecutable) ? [] : componentCliExecutable.Split("*"),
                    GetComponentService(component),
                    IsInstallCommand(_selreDorCommand),
                    IsSelfComponent(component),
                    _selreDorCommand.CurrentVersion,
                    _selreDorCommand.Reboot);
                commandsInfo.Add(componentCommand);
            });
            var processSequence = _processService.CreateCommandSequence(
                msg.CorrelationId, 
                commandsInfo, 
                _selreDorCommand.Timeout,
                _options.StartServiceTimeout);
            // An explicit ComponentVersion on the command wins; only when it is null or whitespace
            // is the "Version" metadata of the component looked up.
            var version = !string.IsNullOrWhiteSpace(_selreDorCommand.ComponentVersion) ? _selreDorCommand.ComponentVersion : _metadataMapper.GetMetadataValue(
                msg.CorrelationId,
                _selreDorCommand.ComponentName,
                "Version");
            var component = new ComponentElement(_selreDorCommand.ComponentName, version);
            var operationDetails = new OperationDetails(
                _selreDorCommand.CorrelationId,
                _selreDorCommand.OperationCorrelationId,
                _selreDorCommand.Command,
                component);

            // The ongoing operation is published for persistence before any process runs,
            // including the branch below that then fails at once.
            var persistCommand = new PersistOnGoingOperation(msg.CorrelationId, operationDetails);
            _mediator.Tell(new Publish(
                PersistOnGoingOperation.TOPIC, 
                persistCommand));

            // Switched before dispatch so results and timeouts are handled by Processing; the
            // failure branch below moves back to Ready itself.
            Become(Processing);
            // When the target component is the configured executor, the sequence always runs in a
            // local child actor and is never published.
            if (IsSelfUpdateExecutor())
            {
                ExecuteCommandWithChildProcess(processSequence);
                return;
            }

            // With no cluster member in the "executor" role, a command for the commander component
            // fails immediately, and any other component runs locally.
            if (!ExecutorExists())
            {
                if (_selreDorCommand.ComponentName == _options.Commander.Name)
                {
                    Become(Ready);
                    var install = new SelreDorCommandProcessed(_selreDorCommand.CorrelationId,
                        new Exception("Executor node has not been initialized."));
                    _sender.Tell(install);
                    return;
                }

                ExecuteCommandWithChildProcess(processSequence);
                return;
            }

            ExecuteCommandWithExecutor(processSequence);
        });
    }

    private void Processing()
    {
        // Arrives from the single timer started in ExecuteCommandWithExecutor; the command ends
        // with a TimeoutException reply.
        Receive<ReceiveTimeout>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender, _selreDorCommand.CorrelationId, "Processing");
            Become(Ready);
            var command = new SelreDorCommandProcessed(_selreDorCommand.CorrelationId, new TimeoutException("Timeout Reached"));
            _sender.Tell(command);
        });
        // Registered before the general handler so that it gets the first look: it matches when
        // Events is non-null, some successful event's standard output matches
        // GitHealer.GitErrorRegex, and no healing has happened yet.
        Receive<Ixdalin.Foundation.Akka.Events.ProcessSequenceExecuted>(msg =>
            {
                return msg.Events != null && msg.Events
                        .Where(x => x.IsOk && x.Ok.StandardOut != null)
                        .Any(x => 
                            GitHealer.GitErrorRegex.IsMatch(x.Ok.StandardOut)) &&
                    _alreadyHealed == false;
            },
            msg =>
            {
                _log.Error("ProcessSequenceExecuted");
                Timers.Cancel(msg.RequesterId);
                if (_processActor is not null)
                {
                    Context.Stop(_processActor);
                }
                // No reply is sent here; the stored command and sender stay for the replay after
                // GitHealed.
                Become(WaitingForHealing);
            });
        Receive<Ixdalin.Foundation.Akka.Events.ProcessSequenceExecuted>(msg =>
        {
            _log.Info("ProcessSequenceExecuted", $"RequesterId:{msg.RequesterId}");
            // Cancels any timer keyed by the RequesterId; in the child-process path none was
            // started.
            Timers.Cancel(msg.RequesterId);
            if (_processActor is not null)
            {
                Context.Stop(_processActor);
            }
            if (msg.Events != null)
            {
                msg.Events.Where(e => e.IsOk).ForEach(e => { _log.Info($"Action: {e.Ok} - Output: {e.Ok.StandardOut}"); });
                // Only the first failed event is reported; the default value returned when none
                // failed is told apart by IsInitialized.
                var firstProcessError =
                    msg.Events.FirstOrDefault(x =>
                        x.IsError);
                if (firstProcessError.IsInitialized)
                {
                    Become(Ready);
                    _sender.Tell(new SelreDorCommandProcessed(
                        _selreDorCommand.CorrelationId,
                        new Exception(firstProcessError.Error.Message)));
                    return;
                }
            }

            // Reached when all events succeeded or Events is null; validation is requested for the
            // same RequesterId.
            Become(Validating);
            var command = new ValidateComponentInstallation(msg.RequesterId);
            _mediator.Tell(new Publish(
                ValidateComponentInstallation.TOPIC,
                command));
        });
    }

    private void Validating()
    {
        Receive<InstallationDomain.Akka.Features.Installation.Features.Installation.Messages.Events.ComponentInstallationValidated>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);
            // Switched first so that every branch below, success, reboot or failure, leaves the
            // actor in Ready.
            Become(Ready);
            if (msg.Validation.Equals(ValidationStatus.INSTALLED))
            {
                // Without Reboot, success is reported with the component name and command type.
                if (!_selreDorCommand.Reboot)
                {
                    var commandInfo = new CommandInfo(_selreDorCommand.ComponentName, _selreDorCommand.Command);
                    _sender.Tell(new SelreDorCommandProcessed(_selreDorCommand.CorrelationId, commandInfo));
                    return;
                }
                // With Reboot set, no success reply is sent here; a reboot sequence built with a
                // 3-second span runs through a child process actor.
                var sequence = _processService.CreateRebootSequence(TimeSpan.FromSeconds(3));
                ExecuteCommandWithChildProcess(sequence);
                return;
            }

            // Any status other than INSTALLED is reported as a failure naming the component and
            // its requested version.
            var install = new SelreDorCommandProcessed(_selreDorCommand.CorrelationId, 
                new Exception($"Something went wrong with installation of component {_selreDorCommand.ComponentName} - {_selreDorCommand.ComponentVersion}"));
            _sender.Tell(install);
        });
    }
    
    private void WaitingForHealing()
    {
        // After healing, the command is sent back to this actor with the original sender, so it
        // starts again from mapping; with _alreadyHealed set, no new GitHealer is created and a
        // second git error goes through the ordinary error path.
        Receive<GitHealed>(msg =>
        {
            Become(Ready);
            _alreadyHealed = true;
            Self.Tell(_selreDorCommand, _sender);
        });
    }

    /// <summary>
    /// Maps the three configured components to their service names; any other component gets an
    /// empty string.
    /// </summary>
    private string GetComponentService(string component)
    {
        if (component.Equals(_options.Executor.Name))
        {
            return _options.Executor.Service;
        }
        else if (component.Equals(_options.Commander.Name))
        {
            return _options.Commander.Service;
        }
        else if (component.Equals(_options.CloudConnector.Name))
        {
            return _options.CloudConnector.Service;
        }
        else
        {
            return string.Empty;
        }
    }

    private bool IsInstallCommand(SelreDorCommand command)
    {
        return command.Command.Equals(SelreDorCommandType.install);
    }

    /// <summary>
    /// True only for the configured executor, commander and cloud connector names.
    /// </summary>
    private bool IsSelfComponent(string component)
    {
        if (component == _options.Executor.Name || component == _options.Commander.Name ||
            component == _options.CloudConnector.Name)
        {
            return true;
        }

        return false;
    }

    private bool IsSelfUpdateExecutor()
    {
        return _selreDorCommand.ComponentName.Equals(_options.Executor.Name);
    }

    private void ExecuteCommandWithExecutor(ProcessSequence sequence)
    {
        _log.Debug($"Publishing the process sequence mapped to be executed: {sequence}");
        _mediator.Tell(new Publish("ProcessSequence", sequence));
        // Keyed by CorrelationId; if nothing cancels it, ReceiveTimeout is delivered to Self after
        // the command's Timeout and handled in Processing.
        Timers.StartSingleTimer(_selreDorCommand.CorrelationId, ReceiveTimeout.Instance, _selreDorCommand.Timeout);
    }

    private void ExecuteCommandWithChildProcess(ProcessSequence sequence)
    {
        _log.Debug("Self Update Request command. Using child process actor");
        // The Ask timeout is the sum of the per-process timeouts; processes of 30 s and 90 s give
        // 120 s, and an empty sequence gives zero.
        var processesTimeout = sequence.Messages.Select(pc => pc.Timeout).Aggregate(TimeSpan.Zero, (lhs, rhs) =>
        {
            return lhs + rhs;
        });
        _log.Info($"Process timeout: {processesTimeout}");
        _processActor = _actorFactory.CreateActor("ProcessActor",
            Context);
        // The reply is piped back to Self, and a failure such as an Ask timeout is converted by
        // HandleTimeout, so both arrive in Processing as ProcessSequenceExecuted.
        _processActor.Ask<Ixdalin.Foundation.Akka.Events.ProcessSequenceExecuted>(sequence,
            processesTimeout).PipeTo(Self, failure: HandleTimeout);
    }
    
    /// <summary>
    /// Builds a one-event result with error code 408 and the inner exception's text when there is
    /// one; having no successful output, it goes through the general handler and ends in an error
    /// reply.
    /// </summary>
    private Ixdalin.Foundation.Akka.Events.ProcessSequenceExecuted HandleTimeout(Exception ex)
    {
        _log.Warning("Ask Timeout Exceeded");
        var operationResults = new List<Ixdalin.Foundation.Result<ProcessExecuted, ProcessError>>();
        var errorCode = 408;
        var error = new ProcessError((ex.InnerException ?? ex).ToString(), errorCode, null, null);
        operationResults.Add(Result.Error<ProcessExecuted, ProcessError>(error));
        return new Ixdalin.Foundation.Akka.Events.ProcessSequenceExecuted(operationResults);
    }

    private bool ExecutorExists()
    {
        // Reads the current cluster membership; the debug lines count commander and executor
        // nodes, and the result is true as soon as any member has the "executor" role.
        var members = global::Akka.Cluster.Cluster.Get(Context.System).State.Members;
        _log.Debug($"Number of commander nodes: {members.Count(member => member.HasRole("commander"))}");
        _log.Debug($"Number of executor nodes: {members.Count(member => member.HasRole("executor"))}");
        if (members.Any(member => member.HasRole("executor")))
        {
            return true;
        }

        return false;
    }
}
