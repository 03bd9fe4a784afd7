/*
 * Turns a start command into a process sequence published over distributed pub/sub, then replies
 * to the command's sender with the execution outcome. The actor subscribes to the
 * ProcessSequenceExecuted topic for its whole lifetime. It switches from Ready to Processing after
 * publishing and switches back when a result arrives. The requester and command are kept in fields
 * so the Processing handler can reply to the right actor with the right correlation id. A command
 * of any type other than start is answered at once with an error and also announced as a
 * COMMAND_ERROR status change.
 */
using System;
using Akka.Actor;
using Akka.Cluster.Tools.PublishSubscribe;
using Akka.Event;
using Ixdalin.Foundation.Akka.Commands;
using Ixdalin.Foundation.Akka.Events;
using Ixdalin.Foundation.Collections.Generic;
using InstallationDomain.Akka.Extensions;
using InstallationDomain.Akka.Features.Installation;
using InstallationDomain.Akka.Features.Installation.Actors;
using InstallationDomain.Akka.Features.Installation.DTO;
using InstallationDomain.Akka.Features.Installation.Messages.Commands;
using InstallationDomain.Akka.Features.Installation.Messages.Events;
using InstallationDomain.Akka.Features.Installation.Services.Contract;
using InstallationDomain.Akka.Services.Contract;
using System.Linq;
using InstallationStatusChanged = InstallationDomain.Akka.Features.Installation.Messages.Events.InstallationStatusChanged;

namespace InstallationDomain.Akka.Features.Start.Actors;

/// <summary>
/// Runs one start command at a time. Ready takes a SelreDorCommand, Processing waits for the
/// published execution result, and then the actor returns to Ready.
/// </summary>
public class StartComponentActor : ReceiveActor {
    public const string Name = nameof(StartComponentActor);


    /// <summary>
    /// Subscribed in PreStart and unsubscribed in PostStop; Processing never completes unless
    /// ProcessSequenceExecuted reaches the actor through this subscription.
    /// </summary>
    private readonly string[] _topicsSubscribe = new string[]
    {
            nameof(ProcessSequenceExecuted)
    };

    private readonly ILoggingAdapter _log;
    private readonly IActorRef _mediator;
    private readonly IMetadataMapper _metadataMapper;
    private readonly IProcessService _processService;

    /// <summary>
    /// Set on each command accepted in Ready and read later in Processing; the next command taken
    /// in Ready overwrites both.
    /// </summary>
    private IActorRef? _sender;
    private SelreDorCommand? _selreDorCommand;

    public StartComponentActor(IProcessService processService, IMetadataMapper metadataMapper)
    {
        ArgumentNullException.ThrowIfNull(metadataMapper, nameof(metadataMapper));
        ArgumentNullException.ThrowIfNull(processService, nameof(processService));

        _metadataMapper = metadataMapper;
        _processService = processService;

        _log = Context.GetLogger();
        _mediator = DistributedPubSub.Get(Context.System).Mediator;

        // Starting in Ready means only SelreDorCommand messages are handled until a sequence has
        // been published.
        Become(Ready);
    }

    public static Props CreateProps(IProcessService processService, IMetadataMapper metadataMapper)
        => Props.Create(() => new StartComponentActor(processService, metadataMapper));

    protected override void PreStart()
    {
        _topicsSubscribe.ForEach(topic => {
            _mediator.Tell(new Subscribe(topic: topic, subscriber: Self));
        });

        base.PreStart();
    }

    protected override void PostStop()
    {
        _topicsSubscribe.ForEach(topic => {
            _mediator.Tell(new Unsubscribe(topic: topic, subscriber: Self));
        });

        base.PostStop();
    }

    private void Ready()
    {
        Receive<SelreDorCommand>(msg => {
            _log.ReceiveMessageInfo(Name, msg, Sender);

            // Sender is captured here because the reply is sent from a later message handler,
            // where Sender no longer refers to the requester.
            _sender = Sender;
            _selreDorCommand = msg;

            // Rejection leaves the behavior unchanged, so the actor stays in Ready and accepts the
            // next command.
            if (!IsValidCommand(_selreDorCommand)) {
                _sender.Tell(new SelreDorCommandProcessed(msg.CorrelationId, new NotSupportedException("Command Type Invalid")));

                // The two-argument overload reuses the main command as the sub-component, and
                // progress is reported as 100 together with the error status.
                PublishOperationStatus(status: InstallationStatus.COMMAND_ERROR,
                                       mainCommand: msg,
                                       progress: 100);

                return;
            }

            // The executable path comes from the component's "CliExecutable" metadata entry, and a
            // fresh Guid rather than the command's correlation id is passed to this lookup.
            var exePath = _metadataMapper.GetMetadataValue(correlationId: Guid.NewGuid(),
                                                           componentName: msg.ComponentName,
                                                           metadataName: "CliExecutable");

            ProcessSequence command = _processService.CreateStartSequence(correlationId: _selreDorCommand.CorrelationId,
                                                                          timeout: _selreDorCommand.Timeout,
                                                                          exePath: exePath);

            // While Processing, further SelreDorCommands are unhandled until the result comes back.
            Become(Processing);

            // The sequence goes out on the "ProcessSequence" topic, and the answer is expected
            // back on the subscribed ProcessSequenceExecuted topic.
            _mediator.Tell(new Publish("ProcessSequence", command));
        });
    }

    private void Processing()
    {
        Receive<ProcessSequenceExecuted>(msg => {
            _log.Info($"ProcessSequenceExecuted", "Requested command executed.");

            // Switching back before choosing a reply means the actor is ready again whichever
            // reply path below is taken.
            Become(Ready);

            // A null Events list skips straight to the success reply.
            if(msg.Events is not null) {
                msg.Events
                    .Where(e => e.IsOk)
                    .ForEach(e => {
                        _log.Info($"Action: {e.Ok} - Output: {e.Ok.StandardOut}");
                    });

                // Successful events are only logged; only the first error event, if any, is turned
                // into a failure reply.
                var errorOutput = msg.Events
                    .FirstOrDefault(x => x.IsError);

                // IsInitialized tells a matching error apart from the default value FirstOrDefault
                // returns when no event is an error.
                if (errorOutput.IsInitialized) {
                    SelreDorCommandProcessed _msg = new(_selreDorCommand.CorrelationId, new Exception(errorOutput.Error.Message));

                    _sender.Tell(_msg);

                    return;
                }
            }

            _log.Debug($"No Output Found.");

            // Reached when Events is null or contains no error; the reply echoes the component
            // name and command type.
            var result = new SelreDorCommandProcessed(_selreDorCommand.CorrelationId, new CommandInfo(_selreDorCommand.ComponentName!, _selreDorCommand.Command));

            _sender.Tell(result);
        });
    }

    #region Non Receive's methods
    private bool IsValidCommand(SelreDorCommand msg)
        => msg.Command.Equals(SelreDorCommandType.start);

    /// <summary>
    /// Builds component descriptors from both commands and publishes InstallationStatusChanged on
    /// the topic of the same name, keyed by the main command's correlation and operation ids and
    /// timeout.
    /// </summary>
    private void PublishOperationStatus(InstallationStatus status, SelreDorCommand mainCommand, SelreDorCommand subCommand, int progress)
    {
        var mainComponent = new ComponentModule(mainCommand.ComponentName!, mainCommand.ComponentVersion!, mainCommand.ComponentDisplayName!);
        var subComponent = new ComponentModule(subCommand.ComponentName!, subCommand.ComponentVersion!, subCommand.ComponentDisplayName!);

        var publish = new InstallationStatusChanged(correlationId: mainCommand.CorrelationId,
                                                   operationId: mainCommand.OperationCorrelationId,
                                                   status: status,
                                                   component: mainComponent,
                                                   subComponent: subComponent,
                                                   progress: progress,
                                                   timeout: mainCommand.Timeout);

        _mediator.Tell(new Publish(nameof(InstallationStatusChanged), publish));
    }

    private void PublishOperationStatus(InstallationStatus status, SelreDorCommand mainCommand, int progress)
        => PublishOperationStatus(status, mainCommand, mainCommand, progress);


    #endregion
}
