/*
 * Coordinates installation and start commands for components, one at a time, over Akka distributed
 * pub/sub. On construction it publishes a validation request and waits in a checking behavior for
 * ComponentInstallationValidated, asking once more after a 10-second receive timeout. The
 * validation result decides the next step: report success or error, resume persisted remaining
 * commands through a child coordinator, or go straight to Ready. In Ready, a valid SelreDorCommand
 * spawns a child actor, publishes START and switches to Busy until SelreDorCommandProcessed
 * arrives, when that sender is stopped. Commands arriving in any other behavior reach Unhandled
 * and are answered with BUSY.
 */
using Akka.Actor;
using Akka.Cluster.Tools.PublishSubscribe;
using Akka.Logger.Serilog;
using Ixdalin.Foundation.Akka.LogHandler;
using Ixdalin.Foundation.Collections.Generic;
using InstallationDomain.Akka.Messages.Commands;
using InstallationDomain.Akka.Messages.Events;
using InstallationDomain.Akka.Messages.Queries;
using InstallationDomain.Akka.ValueObjects;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Serilog;
using SharedDomain.Messages.Commands;
using SharedDomain.Messages.Events;
using InstallationDomain.Akka.Services.Contract;
using Ixdalin.Foundation;


namespace InstallationDomain.Akka.Actors;

/// <summary>
/// Manages the <see cref="SelreDorCommand"/>.
/// </summary>
public class SelreDorCommandManagerActor : ReceiveActor
{
    public const string NAME = nameof(SelreDorCommandManagerActor);
    private readonly ILogging _log;
    private readonly IActorRef _mediator;
    private readonly IInstallationActorFactory _actorFactory;
    private readonly IInstallationPersistance _installationPersistance;
    /// <summary>
    /// Holds the last accepted command, or the last persisted command restored at startup, so BUSY
    /// replies can name the component being worked on; nothing in the shown code resets it to null.
    /// </summary>
    private SelreDorCommand? _selreDorCommand;
    /// <summary>
    /// False until the first receive timeout republishes the validation request; a second timeout
    /// then sees true and gives up waiting.
    /// </summary>
    private bool retry;

    /// <summary>
    /// Subscribed in PreStart and unsubscribed in PostStop, so incoming commands and validation
    /// results both arrive through the mediator.
    /// </summary>
    private readonly IEnumerable<string?> _topicsSubscribe = new List<string?>
    {
        nameof(SelreDorCommand),
        nameof(ComponentInstallationValidated)
    };

    /// <summary>
    /// Initializes a new instance of the <see cref="SelreDorCommandManagerActor"/> class.
    /// </summary>
    public SelreDorCommandManagerActor(IInstallationActorFactory? actorFactory, IInstallationPersistance? installationPersistance)
    {
        _actorFactory = actorFactory.ThrowIfNull(nameof(actorFactory));
        _installationPersistance = installationPersistance.ThrowIfNull(nameof(installationPersistance));
        _log = new Logging(NAME, Context.GetLogger<SerilogLoggingAdapter>());
        // Every outgoing message is sent as a Publish on this mediator, using the message type's
        // name as the topic.
        _mediator = DistributedPubSub.Get(Context.System).Mediator;
        retry = false;

        // Wait 10 sec for installation 'ComponentInstallationValidated' event otherwise try once more.
        SetReceiveTimeout(TimeSpan.FromSeconds(10));
        // Starting in the checking behavior means a SelreDorCommand delivered before startup
        // checks finish is not handled and falls to Unhandled, which replies BUSY.
        Become(CheckingPendentInstallation);

        //  Check component installation status 
        _mediator.Tell(new Publish(nameof(ValidateComponentInstallation), new ValidateComponentInstallation()));
    }

    /// <summary>
    /// Passes both dependencies to the constructor, which checks each with ThrowIfNull before any
    /// other setup.
    /// </summary>
    public static Props CreateProps(IInstallationActorFactory actorFactory, IInstallationPersistance installationPersistance)
    {
        return Props.Create<SelreDorCommandManagerActor>(actorFactory, installationPersistance);
    }

    /// <summary>
    /// Every SelreDorCommand that reaches this method was sent while the actor was not in Ready, so
    /// the requester gets a BUSY status instead of silence.
    /// </summary>
    protected override void Unhandled(object message)
    {
        _log.Debug(message.GetType().Name, "Message Unhandle");
        if (message is SelreDorCommand command)
        {
            _log.Warning(nameof(SelreDorCommand),$"RequesterId: {command.RequesterId}");
            // _selreDorCommand is still null during startup checks before any command was taken, so
            // BUSY then carries an empty component name and version.
            if (_selreDorCommand == null)
            {
                PublishOperationStatus(InstallationStatus.BUSY, command.RequesterId, command.CorrelationId, string.Empty, string.Empty);
            }
            else
            {
                PublishOperationStatus(InstallationStatus.BUSY, command.RequesterId, command.CorrelationId, _selreDorCommand.ComponentName, _selreDorCommand.ComponentVersion);
            }
        }
    }

    protected override void PreStart()
    {
        _log.Debug("Started.");
        // One Subscribe per topic, each registering this actor as the subscriber.
        _topicsSubscribe.ForEach(topic => _mediator.Tell(new Subscribe(topic, Self)));
        base.PreStart();
    }

    protected override void PostStop()
    {
        _log.Debug("Stopped.");
        _topicsSubscribe.ForEach(topic => _mediator.Tell(new Unsubscribe(topic, Self)));
        base.PostStop();
    }

    private void CheckingPendentInstallation()
    {
        Receive<ComponentInstallationValidated>(msg =>
        {
            _log.Info(nameof(ComponentInstallationValidated), msg.ToString());
            // Stops the 10-second timer as soon as an answer arrives, so no ReceiveTimeout reaches
            // the later behaviors, which do not handle it.
            SetReceiveTimeout(null);
            switch (msg.Validation)
            {
                // Nothing recorded as validated: look for persisted commands. Self.Tell only
                // queues the message, and Become takes effect before that message is processed, so
                // CheckingRemainingCommandsToExecute is the behavior that receives it.
                case ValidationStatus.NONE:
                    {
                        // Go for installation/restart check
                        Self.Tell(new CheckForRemainingCommandsToExecute());
                        Become(CheckingRemainingCommandsToExecute);
                        break;
                    }
                // An installation found through the registry may still have persisted steps, so it
                // takes the same path as NONE. Otherwise the operation carried in the message is
                // reported as finished and persisted leftovers are cleared.
                case ValidationStatus.INSTALLED:
                    {
                        // If installation is fromRegistry, check if there is any installation or restart remaining and act accordinly
                        if (msg.FromRegistry)
                        {
                            Self.Tell(new CheckForRemainingCommandsToExecute());
                            Become(CheckingRemainingCommandsToExecute);
                        }
                        else
                        {
                            // Publish installation result
                            PublishOperationStatus(InstallationStatus.FINISHED_SUCCESS, msg.Operation.RequestorId, msg.Operation.CorrelationId, msg.Operation.Component.Name, msg.Operation.Component.Version);

                            // Publish Install All Components Query
                            PublishAllComponentsInstalled();

                            // Clean installation persistance
                            _installationPersistance.CleanRemainingCommandsToExecutePersistance();

                            Become(Ready);
                        }

                        break;
                    }
                // Any other validation status reports INSTALLATION_ERROR for the operation in the
                // message; unlike the non-registry INSTALLED branch, persistence is left untouched
                // here.
                default:
                    {
                        // Publish installation result
                        PublishOperationStatus(InstallationStatus.INSTALLATION_ERROR, msg.Operation.RequestorId, msg.Operation.CorrelationId, msg.Operation.Component.Name, msg.Operation.Component.Version);

                        // Publish Install All Components Query
                        PublishAllComponentsInstalled();

                        Become(Ready);
                        break;
                    }
            }
        });

        Receive<ReceiveTimeout>(msg =>
        {
            _log.Info(nameof(ReceiveTimeout), "Not getting ComponentInstallationValidated");
            // First timeout: republish the request and keep the timer running for another 10
            // seconds. Second timeout: stop the timer and go to Ready without publishing any
            // status.
            if (!retry)
            {
                _mediator.Tell(new Publish(nameof(ValidateComponentInstallation), new ValidateComponentInstallation()));
                retry = true;
            }
            else
            {
                SetReceiveTimeout(null);
                Become(Ready);
            }
        });
    }

    private void CheckingRemainingCommandsToExecute()
    {
        Receive<CheckForRemainingCommandsToExecute>(msg =>
        {
            _log.Info($"{nameof(CheckForRemainingCommandsToExecute)}", string.Empty);
            // Nothing persisted or no last command means there is nothing to resume, so
            // persistence is cleared and the actor becomes Ready.
            if (!_installationPersistance.TryGetRemainingCommandsToExecutePersisted(out SelreDorCommand? lastCommand, out IEnumerable<SelreDorCommand>? commandsToExecute) || lastCommand == null)
            {
                _installationPersistance.CleanRemainingCommandsToExecutePersistance();
                Become(Ready);
            }
            else
            {
                // An empty remaining list means the last persisted command had completed all its
                // steps, so it is restored into _selreDorCommand and reported as FINISHED_SUCCESS.
                if (!commandsToExecute.Any())
                {
                    if (lastCommand != null)
                    {
                        _selreDorCommand = lastCommand;

                        // Publish installation result
                        PublishOperationStatus(InstallationStatus.FINISHED_SUCCESS, lastCommand.RequesterId, lastCommand.CorrelationId, lastCommand.ComponentName, lastCommand.ComponentVersion);

                        // Publish Install All Components Query
                        PublishAllComponentsInstalled();
                    }

                    _installationPersistance.CleanRemainingCommandsToExecutePersistance();

                    Become(Ready);
                }
                else
                {
                    // Remaining steps exist: the child coordinator is created now, but
                    // ContinueInstallation reaches it only after 30 seconds, with this actor as
                    // sender. Busy then waits for SelreDorCommandProcessed.
                    var actor = _actorFactory.CreateActor(nameof(InstallationCoordinatorActor), Context);
                    var command = new ContinueInstallation(lastCommand, commandsToExecute);
                    Context.System.Scheduler.ScheduleTellOnce(TimeSpan.FromSeconds(30), actor, command, Self);
                    Become(Busy);
                }
            }

        });
    }

    private void Ready()
    {
        Receive<SelreDorCommand>(msg =>
        {
            _log.Info(nameof(SelreDorCommand), $"RequesterId:{msg.RequesterId}, ComponentName:{msg.ComponentName}, Command:{msg.Command}, Timeout: {msg.Timeout}");

            // Invalid commands get COMMAND_ERROR, and the actor stays in Ready with
            // _selreDorCommand unchanged.
            if (!IsValidCommand(msg))
            {
                PublishOperationStatus(InstallationStatus.COMMAND_ERROR, msg.RequesterId, msg.CorrelationId, msg.ComponentName, msg.ComponentVersion); 
            }
            else
            {
                switch (msg.Command)
                {
                    case CommandType.install:
                        // A new child actor is created for every accepted command. Busy stops it
                        // when SelreDorCommandProcessed arrives.
                        _actorFactory.CreateActor(nameof(InstallationCoordinatorActor), Context).Tell(msg);
                        break;
                    case CommandType.start:
                        // A start command goes to a separate StartComponentActor child; after
                        // this, handling is the same as for install.
                        _actorFactory.CreateActor(nameof(StartComponentActor), Context).Tell(msg);
                        break;
                    default:
                        // Return skips Become(Busy), the START status and the _selreDorCommand
                        // update, so the actor stays in Ready.
                        PublishOperationStatus(InstallationStatus.COMMAND_NOT_SUPPORTED, msg.RequesterId, msg.CorrelationId, msg.ComponentName, msg.ComponentVersion); 
                        return;
                }

                // Busy, START and the recorded command are all set while this one message is
                // handled, so no other message sees a partial state.
                Become(Busy);
                // Publish start installation command
                PublishOperationStatus(InstallationStatus.START, msg.RequesterId, msg.CorrelationId, msg.ComponentName, msg.ComponentVersion);
                _selreDorCommand = msg;
            }
        });
    }

    private void Busy()
    {
        // Busy handles only this message. Any SelreDorCommand arriving meanwhile falls through to
        // Unhandled.
        Receive<SelreDorCommandProcessed>(msg =>
        {
            _log.Info(nameof(SelreDorCommandProcessed), $"RequesterId:{msg.RequesterId}, IsOk:{msg.Info.IsOk}, IsError:{msg.Info.IsError}");
            // Stops whichever actor sent the message, which on the paths shown is the child
            // created in Ready or in the resume step.
            Context.Stop(Sender);
            Become(Ready);
        });
    }

    private bool IsValidCommand(SelreDorCommand msg)
    {
        // Requires a non-blank ComponentName and a nonzero Timeout. For example, a ComponentName
        // of "  " fails, and so does TimeSpan.Zero, but a negative Timeout passes.
        return !string.IsNullOrWhiteSpace(msg.ComponentName) && !msg.Timeout.Equals(TimeSpan.Zero);
    }

    /// <summary>
    /// Publishes the operation status.
    /// </summary>
    private void PublishOperationStatus(InstallationStatus status, Guid requesterId, string correlationId, string componentName, string componentVersion)
    {
        // The status message takes correlationId before requesterId, the reverse of this method's
        // parameters; name and version are wrapped in a ComponentModule.
        var message = new InstallationStatusChanged(correlationId, requesterId, status, new ComponentModule(componentName, componentVersion));
        _mediator.Tell(new Publish(nameof(InstallationStatusChanged), message));
    }

    /// <summary>
    /// Publishes all components installed event
    /// </summary>
    private void PublishAllComponentsInstalled()
    {
        // Carries no data. Within this actor it is published only from the startup-check paths,
        // not when Busy ends.
        var message = new CollectComponentsInstalled();
        _mediator.Tell(new Publish(nameof(CollectComponentsInstalled), message));
    }
}
