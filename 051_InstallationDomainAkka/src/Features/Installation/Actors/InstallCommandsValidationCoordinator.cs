/*
 * Fans a batch of install commands out to one InstallCommandValidator child per distinct component
 * name and gathers their answers into a single InstallCommandsValidated reply. In Ready, a
 * ValidateInstallCommands resets the batch state and answers an empty batch at once with no
 * validations. Otherwise it switches to Validating before spawning the children. Validating
 * collects each child's result and stops that child. Once there is one result per distinct
 * component, it replies in the original command order and returns to Ready.
 */
using Akka.Actor;
using Akka.Event;
using Ixdalin.Foundation.Collections.Generic;
using InstallationDomain.Akka.Extensions;
using InstallationDomain.Akka.Features.Installation.Messages.Commands;
using InstallationDomain.Akka.Features.Installation.Messages.Events;
using InstallationDomain.Akka.Features.Installation.Services.Contract;

namespace InstallationDomain.Akka.Features.Installation.Actors
{
    public sealed class InstallCommandsValidationCoordinator : ReceiveActor
    {
        public const string Name = nameof(InstallCommandsValidationCoordinator);

        private readonly ILoggingAdapter _log;
        private readonly IInstallationActorFactory _actorFactory;
        private IActorRef _sender;
        /// <summary>
        /// Next input position; it also advances for skipped duplicates.
        /// </summary>
        private int _order;
        /// <summary>
        /// Component name mapped to the position of its first command; its count is the number of
        /// answers expected.
        /// </summary>
        private IDictionary<string, int> _commands;
        private List<CommandValidation> _commandsValidation;

        public InstallCommandsValidationCoordinator(IInstallationActorFactory actorFactory)
        {
            ArgumentNullException.ThrowIfNull(actorFactory);

            _actorFactory = actorFactory;

            _log = Logging.GetLogger(Context);

            Become(Ready);
        }

        public static Props CreateProps(IInstallationActorFactory actorFactory)
             => Props.Create<InstallCommandsValidationCoordinator>(actorFactory);

        private void Ready()
        {
            Receive<ValidateInstallCommands>(
                msg =>
                {
                    _log.ReceiveMessageInfo(Name, msg, Sender);

                    _sender = Sender;
                    _order = 0;
                    _commands = new Dictionary<string, int>();
                    _commandsValidation = new List<CommandValidation>();

                    if (msg.InstallCommands.Count().Equals(0))
                    {
                        _log.Warning("No Install Commands received");

                        var invalidResponse = new InstallCommandsValidated(msg.CorrelationId, Array.Empty<InstallCommandValidated>());

                        _sender.Tell(invalidResponse);
                        return;
                    }

                    Become(Validating);

                    _log.Warning(msg.InstallCommands.ToString());

                    msg.InstallCommands.ForEach(command =>
                            {
                                _log.Warning(command.ComponentName);

                                // A repeated component name is skipped, but _order still advances,
                                // leaving gaps: for [A, B, A, C], A gets 0, B gets 1 and C gets 3,
                                // which still sorts correctly.
                                if (!_commands.TryAdd(command.ComponentName, _order++))
                                {
                                    return;
                                }

                                var coordinatorActor = _actorFactory.CreateActor<InstallCommandValidator>(nameof(InstallCommandValidator), Context);

                                var createCoordinator = new ValidateInstallCommand(msg.CorrelationId, command);

                                coordinatorActor.Tell(createCoordinator);
                            });
                });
        }

        private void Validating()
        {
            Receive<InstallCommandValidated>(msg =>
            {
                _log.ReceiveMessageInfo(Name, msg, Sender);

                // Each child answers once, so it is stopped as soon as its answer arrives.
                Context.Stop(Sender);

                // The reply may carry a command rewritten to update, but the component name is
                // unchanged, so it still finds the recorded position.
                _commands.TryGetValue(msg.Command.ComponentName, out var order);

                var validation = new CommandValidation(order, msg);

                _commandsValidation.Add(validation);

                // Waits until the result count equals the number of distinct component names.
                if (!_commandsValidation.Count.Equals(_commands.Count))
                {
                    return;
                }

                // Sorting by recorded position restores the input order, whatever order the
                // children answered in.
                var validations = _commandsValidation
                                    .OrderBy(command => command.Order)
                                    .Select(command => command.Validation);

                var response = new InstallCommandsValidated(msg.CorrelationId, validations);

                _sender.Tell(response);

                Become(Ready);
            });
        }

        /// <summary>
        /// Pairs a validation result with its input position for the final sort.
        /// </summary>
        private record CommandValidation(int Order, InstallCommandValidated Validation);
    }
}
