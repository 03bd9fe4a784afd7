/*
 * Runs a component's start program on request and replies to the requesting actor with the
 * outcome. If a SelreDorCommand is not a start command, it is rejected at once with a
 * NotSupportedException reply and a COMMAND_ERROR status published on InstallationStatusChanged. A
 * start command has its CliExecutable path read from the component manifest and turned into a
 * process start sequence. That sequence is published as ProcessSequence and the actor switches to
 * Processing. The next ProcessSequenceExecuted becomes a reply to the saved sender: an exception
 * for the first error event, or otherwise the component name and command.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Akka.Actor;
using Akka.Cluster.Tools.PublishSubscribe;
using Akka.Logger.Serilog;
using Ixdalin.Foundation;
using Ixdalin.Foundation.Akka;
using Ixdalin.Foundation.Akka.Commands;
using Ixdalin.Foundation.Akka.Events;
using Ixdalin.Foundation.Akka.LogHandler;
using Ixdalin.Foundation.Collections.Generic;
using InstallationDomain.Akka.Messages.Events;
using InstallationDomain.Akka.Services.Contract;
using InstallationDomain.Akka.ValueObjects;
using SharedDomain.Messages.Commands;
using SharedDomain.Services;

using SelreDorCommandProcessedNotification = SharedDomain.Messages.Events.SelreDorCommandProcessed;
using CommandInfoDomain = SharedDomain.Messages.Events.CommandInfo;
using ComponentModule = InstallationDomain.Akka.ValueObjects.ComponentModule;


namespace InstallationDomain.Akka.Actors
{
    public class StartComponentActor : ReceiveActor
    {
        public const string NAME = "StartComponentActor";

        private readonly ILogging _log;
        private readonly IActorRef _mediator;
        private readonly IManifestService _manifestService;
        private readonly IProcessService _processService;
        /// <summary>
        /// These hold the single pending request. A SelreDorCommand arriving while Processing is
        /// unhandled and gets no reply.
        /// </summary>
        private IActorRef _sender;
        private SelreDorCommand _selreDorCommand;
        /// <summary>
        /// Only the executed-sequence topic is subscribed. Commands arrive as direct messages, so
        /// their Sender can be replied to.
        /// </summary>
        private readonly IEnumerable<string> _topicsSubscribe = new List<string>()
        {
            nameof(ProcessSequenceExecuted)
        };

        public StartComponentActor(IProcessService processService, IManifestService manifestService)
        {
            _manifestService = manifestService.ThrowIfNull(nameof(manifestService));
            _processService = processService.ThrowIfNull(nameof(processService));
            _log = new Logging(NAME, Context.GetLogger<SerilogLoggingAdapter>());
            _mediator = DistributedPubSub.Get(Context.System).Mediator;
            Become(Ready);
        }

        public static Props CreateProps(IProcessService processService, IManifestService manifestService) => 
            Props.Create(() => new StartComponentActor(processService, manifestService));

        protected override void Unhandled(object message)
        {
            _log.Debug(message.GetType().Name, "Message Unhandle");
        }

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

        private void Ready()
        {
            Receive<SelreDorCommand>(msg =>
            {
                _log.Info(nameof(SelreDorCommand), $"RequesterId:{msg.RequesterId}");
                // Saved because the reply is sent later, while handling a different message, when
                // Sender no longer refers to the requester.
                _sender = Sender;
                _selreDorCommand = msg;

                // A rejected command leaves the actor in Ready, and no ProcessSequence is
                // published.
                if (!IsValidCommand(_selreDorCommand))
                {
                    _sender.Tell(new SelreDorCommandProcessedNotification(msg.RequesterId,
                        new NotSupportedException("Command Type Invalid")));
                    PublishOperationStatus(InstallationStatus.COMMAND_ERROR, msg.RequesterId, msg.CorrelationId,
                        _selreDorCommand.ComponentName, _selreDorCommand.ComponentVersion);
                    return;
                }

                // The returned path is passed unchanged into the start sequence, together with the
                // command's RequesterId and Timeout.
                string programPath = _manifestService.GetManifestValue(msg.ComponentName, "CliExecutable", Context);
                ProcessSequence command = _processService.CreateStartSequence(_selreDorCommand.RequesterId, _selreDorCommand.Timeout, programPath);
                // Becoming Processing before publishing means any further SelreDorCommand is
                // unhandled until an executed-sequence event arrives.
                Become(Processing);
                _mediator.Tell(new Publish(nameof(ProcessSequence),command,false));
            });
        }

        private void Processing()
        {
            // Any ProcessSequenceExecuted on the topic completes the pending request. Its content
            // is not matched against the saved RequesterId.
            Receive<ProcessSequenceExecuted>(msg =>
            {
                _log.Info(nameof(ProcessSequenceExecuted), "Requested command executed.");
                // Returning to Ready first means every branch below, including the early return,
                // leaves the actor ready for the next command.
                Become(Ready);
                if (msg.Events != null)
                {
                    msg.Events
                        .Where(e => e.IsOk)
                        .ForEach(e =>
                        {
                            _log.Info($"Action: {e.Ok} - Output: {e.Ok.StandardOut}");
                        });
                    
                    // FirstOrDefault yields the element type's default when no event failed, and
                    // IsInitialized tells that default apart from a real error. Only the first
                    // error's message is sent back.
                    var resultError = msg.Events.FirstOrDefault(x => x.IsError);
                    if (resultError.IsInitialized)
                    {
                        _sender.Tell(new SelreDorCommandProcessedNotification(_selreDorCommand.RequesterId,
                            new Exception(resultError.Error.Message)));
                        return;
                    }
                }
                // Reached when Events is null or holds no error event. The reply then reports
                // success with the component name and command.
                _log.Debug("No Output Found.");
                _sender.Tell(new SelreDorCommandProcessedNotification(_selreDorCommand.RequesterId,
                    new CommandInfoDomain(_selreDorCommand.ComponentName, _selreDorCommand.Command)));
            });
        }

        /// <summary>
        /// Only start is accepted; install, update and every other command type are rejected.
        /// </summary>
        private bool IsValidCommand(SelreDorCommand msg) => msg.Command.Equals(CommandType.start);

        /// <summary>
        /// The component name and version are wrapped in a ComponentModule and published on the
        /// InstallationStatusChanged topic.
        /// </summary>
        private void PublishOperationStatus(InstallationStatus status, Guid requesterId, string correlationId,
            string componentName, string componentVersion)
        {
            var notificationResult = new InstallationStatusChanged(correlationId, requesterId, status,
                new ComponentModule(componentName, componentVersion));

            _mediator.Tell(new Publish(nameof(InstallationStatusChanged), notificationResult, false));
        }
    }
}
