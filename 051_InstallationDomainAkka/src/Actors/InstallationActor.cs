/*
 * Runs one component command at a time through a chain of behaviors. Ready takes a SelreDorCommand
 * and publishes it for mapping. Mapping receives the mapped per-component sequence.
 * ExecuteMappedCommand builds one process sequence and runs it either on an executor node over
 * pub-sub or through a local child actor. Processing waits for the execution result or a timer
 * timeout, and Validating waits for the installation check before replying. The requester and the
 * command are kept in fields between these steps, so each reply goes to the sender of the latest
 * SelreDorCommand. Messages that the current behavior does not handle go unhandled, including a
 * new SelreDorCommand that arrives before the flow returns to Ready.
 */
using Akka.Actor;
using Akka.Cluster.Tools.PublishSubscribe;
using Akka.Logger.Serilog;
using Ixdalin.Foundation;
using Ixdalin.Foundation.Akka.Actors;
using Ixdalin.Foundation.Akka.Commands;
using Ixdalin.Foundation.Akka.Events;
using Ixdalin.Foundation.Akka.LogHandler;
using Ixdalin.Foundation.Collections.Generic;
using InstallationDomain.Akka.DTO;
using InstallationDomain.Akka.DTO.Interface;
using InstallationDomain.Akka.Messages;
using InstallationDomain.Akka.Messages.Commands;
using InstallationDomain.Akka.Messages.Events;
using InstallationDomain.Akka.Services.Contract;
using Microsoft.Extensions.Options;
using SharedDomain;
using SharedDomain.Messages.Commands;
using SharedDomain.Messages.Events;
using SharedDomain.Services;
using System;
using System.Collections.Generic;
using System.Linq;

namespace InstallationDomain.Akka.Actors
{
    /// <summary>
    /// Implementing IWithTimers lets Akka assign Timers, which holds the executor-path timeout
    /// keyed by RequesterId.
    /// </summary>
    public class InstallationActor : ReceiveActor, IWithTimers
    {
        public const string Name = "InstallationActor";

        private readonly ILogging _log;

        private readonly IActorRef _mediator;

        private readonly IInstallationActorFactory _installationActorFactory;

        private readonly IManifestService _manifestService;

        private readonly InstallationOptions _options;

        /// <summary>
        /// Set only on the local child-process path and stopped when the execution result arrives.
        /// </summary>
        private IActorRef _processActor = null;

        /// <summary>
        /// Captured in Ready because later replies are sent while handling mediator messages, where
        /// Sender is no longer the requester.
        /// </summary>
        private IActorRef _sender;

        /// <summary>
        /// These topics carry the messages that the Mapping, Processing and Validating behaviors
        /// wait for. They are subscribed in PreStart and removed in PostStop.
        /// </summary>
        private readonly IEnumerable<string> _topicsSubscribe = new List<string> { "MappedCommand", "ProcessSequenceExecuted", "ComponentInstallationValidated" };

        private readonly SharedDomain.Services.IProcessService _processService;

        /// <summary>
        /// Holds the command in flight and is read by every later step. It is overwritten by each
        /// new command accepted in Ready.
        /// </summary>
        private SelreDorCommand _selreDorCommand;
        public ITimerScheduler Timers { get; set; }

        public InstallationActor(IOptions<InstallationOptions> options, IInstallationActorFactory installationActorFactory, SharedDomain.Services.IProcessService processService, IManifestService manifestService)
        {
            _installationActorFactory = installationActorFactory.ThrowIfNull(nameof(installationActorFactory));
            _manifestService = manifestService.ThrowIfNull(nameof(manifestService));
            // Options are read once at construction, so later changes to the options source are
            // not seen by this actor.
            _options = options.Value;
            _processService = processService.ThrowIfNull(nameof(processService));
            // All cross-node traffic, both publishing and subscribing, goes through the
            // DistributedPubSub mediator.
            _mediator = DistributedPubSub.Get(Context.System).Mediator;
            _log = new Logging(Name, Context.GetLogger<SerilogLoggingAdapter>());

            // Ready is the initial behavior and the one every completed or failed flow returns to.
            Become(Ready);
        }

        public static Props CreateProps(IOptions<InstallationOptions> options, IInstallationActorFactory installationActorFactory, SharedDomain.Services.IProcessService processService, IManifestService manifestService)
        {
            return Props.Create<InstallationActor>(options, installationActorFactory, processService, manifestService);
        }

        #region Events

        protected override void PreStart()
        {
            _log.Debug("Started.");
            _topicsSubscribe.ForEach(topic => _mediator.Tell(new Subscribe(topic, Self)));
            base.PreStart();
        }

        protected override void PostStop()
        {
            _log.Debug("Stopped.");
            _topicsSubscribe.ForEach(topic => _mediator.Tell(new Unsubscribe(topic, Self)));
            base.PostStop();
        }

        #endregion Events

        #region Software Operations

        private void Ready()
        {
            Receive<SelreDorCommand>(msg =>
            {
                _log.Info(nameof(SelreDorCommand), $"RequesterId:{msg.RequesterId}, CommandType:{msg.Command}, Component: {msg.ComponentName}");
                // Both fields must be stored before mapping starts, because MapSelreDorCommand
                // reads _selreDorCommand rather than its argument.
                _sender = Sender;
                _selreDorCommand = msg;
                MapSelreDorCommand(msg);
            });
        }

        private void Mapping()
        {
            Receive<MappedCommand<Sequence<ComponentCommand>>>(msg =>
            {
                _log.Info("MappedCommand", "Received Sequence Component Command.");
                ExecuteMappedCommand(msg);
            });
        }

        private void Processing()
        {
            Receive<ProcessSequenceExecuted>(msg =>
            {
                _log.Info(nameof(ProcessSequenceExecuted), $"RequesterId:{msg.RequesterId}");
                // Cancels the timer armed in ExecuteCommandWithExecutor under the same key, so a
                // late ReceiveTimeout does not follow a result.
                Timers.Cancel(msg.RequesterId);
                ValidateInstallation(msg);
            });

            // The ReceiveTimeout comes from the single timer armed for the executor path, not from
            // a receive-timeout setting. The actor returns to Ready and the requester gets a
            // TimeoutException.
            Receive<ReceiveTimeout>(msg =>
            {
                Become(Ready);
                _log.Debug($"Timeout reached. RequesterId: {_selreDorCommand.RequesterId}");
                _sender.Tell(new SelreDorCommandProcessed(_selreDorCommand.RequesterId, new TimeoutException("Timeout Reached")));
            });
        }

        private void Validating()
        {
            Receive<ComponentInstallationValidated>(msg =>
            {
                _log.Info(nameof(ComponentInstallationValidated), msg.ToString());
                ReportInstallationResult(msg);
            });
        }

        #endregion Software Operations

        #region Private Methods

        private void MapSelreDorCommand(SelreDorCommand msg)
        {
            // Switching first means the next MappedCommand is handled and another SelreDorCommand
            // is not.
            Become(Mapping);

            // The whole command is sent together with its command type, and the mapped reply
            // arrives on the MappedCommand topic.
            _mediator.Tell(new Publish("MapCommand", new MapCommand<SelreDorCommand>(_selreDorCommand, _selreDorCommand.Command)));
        }

        private void ExecuteMappedCommand(MappedCommand<Sequence<ComponentCommand>> msg)
        {
            var info = new List<ComponentSequenceInfo>();

            //Here we create the workflow for each component
            //to determine how many processes to start
            msg.Command.Messages.Select(comp => comp.Component).Distinct().ForEach(component =>
            {
                //Retrieve all messages of this component.
                var subSequences = msg.Command.Messages.Where(comp => comp.Component == component);

                // The CliExecutable manifest value is a list of executables separated by
                // asterisks. For example, "a*b" gives ["a","b"], and a null or empty value gives
                // an empty array.
                var executableSequence = _manifestService.GetManifestValue(component, nameof(ComponentManifest.CliExecutable), Context);

                _log.Debug("List of executables sequence: " + executableSequence);

                // Commands are grouped by component in first-seen order. Messages for components
                // A, B, A give two entries: A with its two commands in their original order, and B
                // with one.
                var sequenceInfo = new ComponentSequenceInfo(component, new Sequence<ComponentCommand>(subSequences),
                        string.IsNullOrEmpty(executableSequence) ? Array.Empty<string>() : executableSequence.Split("*"),
                        GetComponentService(component), IsInstallCommand(_selreDorCommand), IsSelfComponent(component),
                        _selreDorCommand.CurrentVersion, _selreDorCommand.Reboot);

                info.Add(sequenceInfo);
            });

            // All component groups become one process sequence, using the command's Timeout and
            // the configured StartServiceTimeout.
            var processSequence = _processService.CreateCommandSequence(msg.RequestCorrelationId,
                                                                        _selreDorCommand.Timeout,
                                                                        info,
                                                                        _options.StartServiceTimeout);

            var componentElement = new ComponentElement(_selreDorCommand.ComponentName,
                _manifestService.GetManifestValue(_selreDorCommand.ComponentName, nameof(ComponentManifest.Version), Context));

            // The ongoing operation is registered before any execution path is chosen, so it is
            // published even when the flow ends with the executor-missing error.
            var registerHistoryMessage = new RegisterOnGoingOperation(new OperationDetails(_selreDorCommand.RequesterId,
                                                                        _selreDorCommand.CorrelationId,
                                                                        (Features.Installation.SelreDorCommandType)_selreDorCommand.Command,
                                                                        componentElement));

            _mediator.Tell(new Publish(nameof(RegisterOnGoingOperation), registerHistoryMessage));

            // Processing must be active before dispatch, so that both the piped child result and
            // the timer's ReceiveTimeout are accepted.
            Become(Processing);

            // When the command targets the configured executor itself, it always runs through a
            // local child actor and skips the cluster membership check.
            if (IsSelfUpdateExecutor())
            {
                //This is a self update command by the executor.
                ExecuteCommandWithChildProcess(processSequence);
                return;
            }

            if (!ExecutorExists())
            {
                // With no executor node in the cluster, a command for the commander fails at once.
                // Any other component falls back to a local child actor.
                if (_selreDorCommand.ComponentName == _options.Commander.Name)
                {
                    var subSequenceResultMessage = new SelreDorCommandProcessed(_selreDorCommand.RequesterId, new Exception("Executor node has not been initialized."));
                    Become(Ready);
                    _sender.Tell(subSequenceResultMessage);
                    return;
                }

                ExecuteCommandWithChildProcess(processSequence);
                return;
            }

            ExecuteCommandWithExecutor(processSequence);
        }

        private void ValidateInstallation(ProcessSequenceExecuted msg)
        {
            // On the child-process path the child actor has finished its work, so it is stopped
            // before the result is inspected.
            if (_processActor != null)
            {
                Context.Stop(_processActor);
            }

            if (msg.Events != null)
            {
                msg.Events.Where(e => e.IsOk)
                           .ForEach(e =>
                           {
                               _log.Info($"Action: {e.Ok} - Output: {e.Ok.StandardOut}");
                           });

                // IsInitialized separates a real error from the default value that FirstOrDefault
                // returns when no event is an error.
                var error = msg.Events.FirstOrDefault(x => x.IsError);

                if (error.IsInitialized)
                {
                    Become(Ready);
                    _sender.Tell(new SelreDorCommandProcessed(_selreDorCommand.RequesterId, new Exception(error.Error.Message)));
                    return;
                }
            }

            // This line is logged whenever no error was found, even if events with output were
            // logged above.
            _log.Debug("No Output Found.");

            Become(Validating);
            // Validation is requested without a payload, and the reply arrives on the
            // ComponentInstallationValidated topic.
            _mediator.Tell(new Publish("ValidateComponentInstallation", new ValidateComponentInstallation()));
        }

        private void ReportInstallationResult(ComponentInstallationValidated msg)
        {
            // Every branch ends in Ready. On the reboot branch no reply is sent here, and the
            // reboot sequence starts instead.
            Become(Ready);
            if (msg.Validation.Equals(ValidationStatus.INSTALLED))
            {
                if (!_selreDorCommand.Reboot)
                {
                    _sender.Tell(new SelreDorCommandProcessed(_selreDorCommand.RequesterId, _selreDorCommand.ComponentName, _selreDorCommand.Command));
                }
                else
                {
                    // The reboot runs as a separate three-second sequence through a new child
                    // actor.
                    var processSequence = _processService.CreateRebootSequence(TimeSpan.FromSeconds(3));
                    ExecuteCommandWithChildProcess(processSequence);
                }
            }
            else
            {
                // The failure text includes the component name and its current manifest Version.
                _sender.Tell(new SelreDorCommandProcessed(_selreDorCommand.RequesterId, new Exception("Something went wrong with installation of component " +
                _selreDorCommand.ComponentName + " - " +
                _manifestService.GetManifestValue(_selreDorCommand.ComponentName, nameof(ComponentManifest.Version), Context))));
            }
        }

        /// <summary>
        /// Returns the configured service for the executor, commander or cloud connector, and an
        /// empty string for any other component.
        /// </summary>
        private string GetComponentService(string component)
        {
            var service = string.Empty;
            if (component.Equals(_options.Executor.Name))
            {
                service = _options.Executor.Service;
            }
            else if (component.Equals(_options.Commander.Name))
            {
                service = _options.Commander.Service;
            }
            else if (component.Equals(_options.CloudConnector.Name))
            {
                service = _options.CloudConnector.Service;
            }

            return service;
        }

        private bool IsInstallCommand(SelreDorCommand command)
        {
            return command.Command.Equals(CommandType.install);
        }

        private bool IsSelfComponent(string component)
        {
            // A component counts as self when its name matches any of the three configured
            // components.
            return component == _options.Executor.Name ||
                   component == _options.Commander.Name ||
                   component == _options.CloudConnector.Name;
        }

        private bool IsSelfUpdateExecutor()
        {
            return _selreDorCommand.ComponentName.Equals(_options.Executor.Name);
        }

        private void ExecuteCommandWithExecutor(ProcessSequence sequence)
        {
            _log.Debug($"Publishing the process sequence mapped to be executed: {sequence}");

            _mediator.Tell(new Publish(nameof(ProcessSequence), sequence));

            // If no result cancels it first, ReceiveTimeout is sent to Self after the command's
            // Timeout.
            Timers.StartSingleTimer(_selreDorCommand.RequesterId, ReceiveTimeout.Instance, _selreDorCommand.Timeout);
        }

        private void ExecuteCommandWithChildProcess(ProcessSequence sequence)
        {
            _log.Debug("Self Update Request command. Using child process actor");

            // The Ask timeout is the sum of the per-message timeouts. For example, 30s and 60s
            // give 90s, and an empty sequence gives TimeSpan.Zero.
            var timeout = sequence.Messages.Select(pc => pc.Timeout).Aggregate(TimeSpan.Zero, (lhs, rhs) => lhs + rhs); //CommandTimeout

            // The factory creates a new child ProcessActor on each call under this actor's
            // Context.
            _processActor = _installationActorFactory.CreateActor(nameof(ProcessActor), Context);

            // The reply is piped to Self, where Processing handles it. Any Ask failure is turned
            // into a ProcessSequenceExecuted by HandleTimeout.
            _processActor.Ask<ProcessSequenceExecuted>(sequence, timeout).PipeTo(Self, null, null, HandleTimeout);
        }

        private ProcessSequenceExecuted HandleTimeout(Exception ex)
        {
            _log.Warning("Ask Timeout Exceeded");
            var events = new List<Result<ProcessExecuted, ProcessError>>();
            // Every Ask failure, timeout or not, is reported as a single error with exit code 408.
            var exitCode = 408;
            // The inner exception is used when one exists, so the message of a wrapped failure is
            // reported rather than the wrapper.
            var error = new ProcessError((ex.InnerException ?? ex).ToString(), exitCode);
            events.Add(Result.Error<ProcessExecuted, ProcessError>(error));
            return new ProcessSequenceExecuted(events);
        }

        private bool ExecutorExists()
        {
            // Only members with the executor role decide the result. The commander count is logged
            // for diagnostics.
            var members = global::Akka.Cluster.Cluster.Get(Context.System).State.Members;
            _log.Debug($"Number of commander nodes: {members.Count(member => member.HasRole("commander"))}");
            _log.Debug($"Number of executor nodes: {members.Count(member => member.HasRole("executor"))}");

            if (members.Any(member => member.HasRole("executor")))
                return true;

            return false;
        }

        #endregion Private Methods
    }
}
