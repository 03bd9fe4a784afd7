/*
 * Actor that runs one installation command at a time, with commands and results passing over
 * distributed pub/sub. On creation it publishes a ValidateComponentInstallation request and waits
 * in CheckingPendentInstallation. The reply decides whether to report the earlier outcome, to
 * resume persisted remaining commands through an InstallationCoordinator child, or to go straight
 * to Ready. In Ready each valid install or start command gets a new child actor and a START
 * status, and the actor switches to Busy until a SelreDorCommandProcessed arrives; that message
 * stops its sender and restores Ready. Status goes out as InstallationStatusChanged, and Clean
 * wipes persisted data on the recovery paths that succeed or find nothing to resume.
 */
using Akka.Actor;
using Akka.Cluster.Tools.PublishSubscribe;
using Akka.Event;
using Ixdalin.Foundation;
using Ixdalin.Foundation.Collections.Generic;
using InstallationDomain.Akka.DTO;
using InstallationDomain.Akka.Extensions;
using InstallationDomain.Akka.Features.Installation;
using InstallationDomain.Akka.Features.Installation.DTO;
using InstallationDomain.Akka.Features.Installation.Features.Installation.Messages.Events;
using InstallationDomain.Akka.Features.Installation.Messages.Commands;
using InstallationDomain.Akka.Features.Installation.Messages.Events;
using InstallationDomain.Akka.Features.Installation.Services.Contract;
using InstallationDomain.Akka.Features.Metadata.Configurations;
using InstallationDomain.Akka.Features.SoftwareComponents.Messages.Commands;
using InstallationDomain.Akka.Services.Contract;
using Microsoft.Extensions.Options;

namespace InstallationDomain.Akka.Actors;

public class SelreDorCommandManager : ReceiveActor
{
    public const string Name = "SelreDorCommandManager";

    private readonly ILoggingAdapter _log;
    private readonly IActorRef _mediator;
    private readonly Features.Metadata.Configurations.MetadataOptions _metadataOptions;
    private readonly IInstallationActorFactory _actorFactory;
    private readonly IDataPersistance _dataPersistence;
    /// <summary>
    /// Topics subscribed in PreStart and unsubscribed in PostStop: incoming commands and the
    /// validation reply.
    /// </summary>
    private readonly string[] _topicsSubscribe =
    [
        SelreDorCommand.TOPIC,
        ComponentInstallationValidated.TOPIC
    ];
    /// <summary>
    /// Last accepted command; set when Ready accepts one or when recovery finds no remaining
    /// commands, and read by Unhandled.
    /// </summary>
    private SelreDorCommand _selreDorCommand;
    /// <summary>
    /// Whether the validation request has already been republished once after a receive timeout;
    /// the next timeout gives up.
    /// </summary>
    private bool retry;

    public SelreDorCommandManager(IOptions<Features.Metadata.Configurations.MetadataOptions> metadataOptions,
        IInstallationActorFactory actorFactory,
        IDataPersistance dataPersistence)
    {
        _metadataOptions = metadataOptions.Value.ThrowIfNull(nameof(metadataOptions));
        _actorFactory = actorFactory.ThrowIfNull(nameof(actorFactory));
        _dataPersistence = dataPersistence.ThrowIfNull(nameof(dataPersistence));
        _log = Context.GetLogger();
        _mediator = DistributedPubSub.Get(Context.System).Mediator;
        retry = false;
        // Ten seconds without a message raise ReceiveTimeout, which only
        // CheckingPendentInstallation handles; e.g. no reply by about 10 s republishes the
        // request, and none by about 20 s moves to Ready without checking persisted commands.
        SetReceiveTimeout(TimeSpan.FromSeconds(10));
        // SelreDorCommands that arrive before Ready is reached are not handled here, so they fall to
        // Unhandled and are answered BUSY.
        Become(CheckingPendentInstallation);
        // Publishes the validation request with a fresh Guid; the reply is handled in
        // CheckingPendentInstallation.
        _mediator.Tell(new Publish(ValidateComponentInstallation.TOPIC, new ValidateComponentInstallation(Guid.NewGuid())));
    }

    public static Props CreateProps(IOptions<Features.Metadata.Configurations.MetadataOptions> metadataOptions,
        IInstallationActorFactory actorFactory,
        IDataPersistance installationPersistance)
    {
        return Props.Create<SelreDorCommandManager>(metadataOptions, actorFactory, installationPersistance);
    }

    /// <summary>
    /// Any SelreDorCommand that the current behavior does not handle is answered with BUSY at
    /// progress 100.
    /// </summary>
    protected override void Unhandled(object message)
    {
        // base.Unhandled is not called, so messages other than SelreDorCommand are only logged at
        // debug level.
        _log.Debug(message.GetType().Name, "Message Unhandle");

        if (message is SelreDorCommand command)
        {
            _log.Warning("SelreDorCommand", $"RequesterId: {command.CorrelationId}");
            if (_selreDorCommand is null)
            {
                PublishOperationStatus(Features.Installation.InstallationStatus.BUSY, command, 100);
                return;
            }
            PublishOperationStatus(Features.Installation.InstallationStatus.BUSY, command, 100);
        }
    }

    protected override void PreStart()
    {
        _log.Debug("Started.");
        _topicsSubscribe.ForEach(
            topic => _mediator.Tell(new Subscribe(topic, Self)));
        base.PreStart();
    }

    protected override void PostStop()
    {
        _log.Debug("Stopped.");
        _topicsSubscribe.ForEach(
            topic => _mediator.Tell(new Unsubscribe(topic, Self)));
        base.PostStop();
    }

    private void CheckingPendentInstallation()
    {
        Receive<ComponentInstallationValidated>(msg =>
        {
            _log.Info("ComponentInstallationValidated", msg.ToString());
            // default is a null TimeSpan?, which turns the receive timeout off once a reply
            // arrives.
            SetReceiveTimeout(default);
            switch (msg.Validation)
            {
                case ValidationStatus.NONE:
                    // Self.Tell only enqueues the message, so it is processed after the Become
                    // below has installed the new behavior.
                    Self.Tell(new CheckForRemainingCommandsToExecute());
                    Become(CheckingRemainingCommandsToExecute);
                    break;
                case ValidationStatus.INSTALLED:
                    // With FromRegistry false, an INSTALLED result is reported as finished and
                    // cleaned; with FromRegistry true it still goes through the persisted-command
                    // check.
                    if (!msg.FromRegistry)
                    {
                        PublishOperationStatus(Features.Installation.InstallationStatus.FINISHED_SUCCESS, msg.Operation, 100);
                        PublishAllComponentsInstalled();
                        Clean();
                        Become(Ready);
                        return;
                    }

                    Self.Tell(new CheckForRemainingCommandsToExecute());
                    Become(CheckingRemainingCommandsToExecute);
                    break;
                default:
                    // NOT_INSTALLED or any other value reports INSTALLATION_ERROR; Clean is not
                    // called here, so persisted commands and caches are kept.
                    PublishOperationStatus(Features.Installation.InstallationStatus.INSTALLATION_ERROR, msg.Operation, 100);
                    PublishAllComponentsInstalled();
                    Become(Ready);
                    break;
            }
        });

        Receive<ReceiveTimeout>(msg =>
        {
            _log.Info("ReceiveTimeout", "Not getting ComponentInstallationValidated");
            if (!retry)
            {
                _mediator.Tell(new Publish(ValidateComponentInstallation.TOPIC, new ValidateComponentInstallation(Guid.NewGuid())));
                retry = true;
            }
            else
            {
                // Second timeout: stop waiting and accept commands; on this path the persisted
                // remaining commands are not examined.
                SetReceiveTimeout(default);
                Become(Ready);
            }
        });
    }

    private void CheckingRemainingCommandsToExecute()
    {
        Receive<CheckForRemainingCommandsToExecute>(msg =>
        {
            _log.Info("CheckForRemainingCommandsToExecute", string.Empty);
            // A failed read and a missing main command both count as nothing to resume, so the
            // data is wiped and the actor becomes Ready.
            if (!_dataPersistence.TryGetRemainingCommandsToExecute(out SelreDorCommand mainComponent, out IEnumerable<SelreDorCommand> commands) || mainComponent is null)
            {
                _log.Info("Failed getting persisted data");
                Clean();
                Become(Ready);
                return;
            }

            // If the main command is present but no sub-commands are left, the operation is
            // reported complete at 100 and then cleaned.
            if (!commands.Any())
            {
                _log.Info("No Remaining Commmands Founded");
                if (mainComponent is not null)
                {
                    _log.Info("Main Component Not null");
                    _selreDorCommand = mainComponent;
                    PublishOperationStatus(Features.Installation.InstallationStatus.FINISHED_SUCCESS, mainComponent, 100);
                    PublishAllComponentsInstalled();
                }
                Clean();
                Become(Ready);
                return;
            }

            // Continue from last known state
            _log.Info("Lets continue work");
            _log.Info(mainComponent.ToString());
            commands.ForEach(command => _log.Info(command.ToString()));

            // Self is the sender, so the child's SelreDorCommandProcessed comes back here and ends
            // Busy. The command is delivered only after 30 s.
            var companion = _actorFactory.CreateActor("InstallationCoordinator", Context);
            // Resumes with the main command's CorrelationId plus the remaining commands read from
            // persistence.
            var installationCommand = new ContinueInstallation(mainComponent.CorrelationId, mainComponent, commands);
            Context.System.Scheduler.ScheduleTellOnce(TimeSpan.FromSeconds(30), companion, installationCommand, Self);
            Become(Busy);
        });
    }

    private void Ready()
    {
        Receive<SelreDorCommand>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);

            // Invalid commands are rejected with COMMAND_ERROR, no child is created and the actor
            // stays Ready.
            if (!IsValidCommand(msg))
            {
                PublishOperationStatus(Features.Installation.InstallationStatus.COMMAND_ERROR, msg, 100);
                return;
            }

            switch (msg.Command)
            {
                case SelreDorCommandType.install:
                    // Tell from inside an actor uses Self as the implicit sender, so the child
                    // sees this actor as Sender.
                    var installComponent = _actorFactory.CreateActor("InstallationCoordinator", Context);
                    installComponent.Tell(msg);
                    break;
                case SelreDorCommandType.start:
                    var startComponent = _actorFactory.CreateActor("StartComponentActor", Context);
                    startComponent.Tell(msg);
                    break;
                default:
                    // update, uninstall, syncMetadata and info are answered COMMAND_NOT_SUPPORTED;
                    // return skips Busy, so the actor stays Ready.
                    PublishOperationStatus(Features.Installation.InstallationStatus.COMMAND_NOT_SUPPORTED, msg, 100);
                    return;
            }

            // From here until SelreDorCommandProcessed, new commands reach Unhandled and get BUSY.
            Become(Busy);
            // START is published at progress 0, unlike the final statuses, which use 100.
            PublishOperationStatus(Features.Installation.InstallationStatus.START, msg, 0);
            _selreDorCommand = msg;
        });
    }

    private void Busy()
    {
        // Busy handles only this message; the sender is stopped before new commands are accepted
        // again.
        Receive<SelreDorCommandProcessed>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);
            Context.Stop(Sender);
            Become(Ready);
        });
    }

    /// <summary>
    /// A command is valid only with a non-blank ComponentName and a non-zero Timeout; e.g. a
    /// Timeout of TimeSpan.Zero is rejected even when a name is given.
    /// </summary>
    private bool IsValidCommand(SelreDorCommand msg)
    {
        return !String.IsNullOrWhiteSpace(msg.ComponentName)
            && !msg.Timeout.Equals(TimeSpan.Zero);
    }

    /// <summary>
    /// Builds main and sub ComponentModule values from name, version and display name, and
    /// publishes them on the InstallationStatusChanged topic with the main command's CorrelationId,
    /// OperationCorrelationId and Timeout.
    /// </summary>
    private void PublishOperationStatus(Features.Installation.InstallationStatus status, SelreDorCommand mainCommand, SelreDorCommand subCommand, int progress)
    {
        var mainComponent = new ComponentModule(mainCommand.ComponentName, mainCommand.ComponentVersion, mainCommand.ComponentDisplayName);
        var subComponent = new ComponentModule(subCommand.ComponentName, subCommand.ComponentVersion, subCommand.ComponentDisplayName);
        var message = new InstallationStatusChanged(mainCommand.CorrelationId, mainCommand.OperationCorrelationId, status, mainComponent, subComponent, progress, mainCommand.Timeout);
        _mediator.Tell(new Publish(nameof(InstallationStatusChanged), message));
    }

    /// <summary>
    /// Single-command form: the command serves as both the main and the sub component.
    /// </summary>
    private void PublishOperationStatus(Features.Installation.InstallationStatus status, SelreDorCommand mainCommand, int progress)
    {
        PublishOperationStatus(status, mainCommand, mainCommand, progress);
    }

    /// <summary>
    /// OperationDetails form: Component.Name doubles as the display name, RequestorId and
    /// CorrelationId fill the id fields, and the timeout sent is TimeSpan.Zero.
    /// </summary>
    private void PublishOperationStatus(Features.Installation.InstallationStatus status, OperationDetails mainCommand, OperationDetails subCommand, int progress)
    {
        var mainComponent = new ComponentModule(mainCommand.Component.Name, mainCommand.Component.Version, mainCommand.Component.Name);
        var subComponent = new ComponentModule(subCommand.Component.Name, subCommand.Component.Version, subCommand.Component.Name);
        var message = new InstallationStatusChanged(mainCommand.RequestorId, mainCommand.CorrelationId, status, mainComponent, subComponent, progress, TimeSpan.Zero);
        _mediator.Tell(new Publish(nameof(InstallationStatusChanged), message));
    }

    private void PublishOperationStatus(Features.Installation.InstallationStatus status, OperationDetails mainCommand, int progress)
    {
        PublishOperationStatus(status, mainCommand, mainCommand, progress);
    }

    private void PublishAllComponentsInstalled()
    {
        // Publishes a MapComponentsInstalled message with a fresh Guid on the topic of the same
        // name.
        var message = new MapComponentsInstalled(Guid.NewGuid());
        _mediator.Tell(new Publish(nameof(MapComponentsInstalled), message));
    }

    private void Clean()
    {
        // Wipes both persisted command lists and the ServiceCache and RepositoryCache folders
        // named in the metadata options.
        _dataPersistence.CleanExecutedCommands();
        _dataPersistence.CleanRemainingCommandsToExecute();
        _dataPersistence.CleanFolder(_metadataOptions.ServiceCache);
        _dataPersistence.CleanFolder(_metadataOptions.RepositoryCache);
    }
}

/// <summary>
/// Self-message that triggers the persisted-command lookup in CheckingRemainingCommandsToExecute.
/// </summary>
internal record CheckForRemainingCommandsToExecute();
