/*
 * Checks whether a persisted ongoing operation left the component in the expected state, working
 * through distributed pub-sub and the IDataPersistance store. PersistOnGoingOperation only saves
 * the operation. ValidateComponentInstallation loads it, records the correlation id and publishes
 * CollectComponentInfo. The matching MappedComponentInfo reply is compared with the stored
 * operation, the verdict is published as ComponentInstallationValidated, and the stored operation
 * is then cleared. If either step cannot load an operation, it publishes a NONE status instead.
 * All handlers are registered once in the constructor, with no behavior switching.
 */
using Akka.Actor;
using Akka.Cluster.Tools.PublishSubscribe;
using Akka.Event;
using Ixdalin.Foundation.Collections.Generic;
using InstallationDomain.Akka.DTO;
using InstallationDomain.Akka.Extensions;
using InstallationDomain.Akka.Features.Installation.Features.Installation.Messages.Events;
using InstallationDomain.Akka.Features.Installation.Messages.Commands;
using InstallationDomain.Akka.Features.Installation.Messages.Events;
using InstallationDomain.Akka.Features.SoftwareComponents.Messages.Commands;
using InstallationDomain.Akka.Features.SoftwareComponents.Messages.Events;
using InstallationDomain.Akka.Services.Contract;

namespace InstallationDomain.Akka.Features.Installation.Actors
{
    public class InstallationValidator : ReceiveActor
    {
        public const string Name = nameof(InstallationValidator);

        private readonly ILoggingAdapter _log;
        private readonly IActorRef _mediator;
        private readonly IDataPersistance _dataPersistence;
        /// <summary>
        /// Set only by a request whose operation loaded; a later request overwrites it, so only
        /// replies for the latest such request pass the filter below.
        /// </summary>
        private Guid _correlationId;

        /// <summary>
        /// The MappedComponentInfo topic is also the one InstallCommandValidator listens on, so
        /// replies here are filtered by correlation id.
        /// </summary>
        private readonly string[] _topicsSubscribe =
        [
            PersistOnGoingOperation.TOPIC,
            ValidateComponentInstallation.TOPIC,
            MappedComponentInfo.TOPIC
        ];

        public InstallationValidator(IDataPersistance dataPersistence)
        {
            ArgumentNullException.ThrowIfNull(dataPersistence);
            _dataPersistence = dataPersistence;

            _log = Logging.GetLogger(Context);
            _mediator = DistributedPubSub.Get(Context.System).Mediator;

            Receive<PersistOnGoingOperation>(msg =>
            {
                _log.ReceiveMessageInfo(Name, msg, Sender);
                // Stores the operation without replying; a later ValidateComponentInstallation
                // reads it back.
                _dataPersistence.SaveOnGoingOperation(msg.Operation);
            });

            Receive<ValidateComponentInstallation>(msg =>
            {
                _log.ReceiveMessageInfo(Name, msg, Sender);

                // A NONE result is published and the correlation id is left unchanged when no
                // operation is stored.
                var loaded = _dataPersistence.TryGetOnGoingOperation(out var operation, out var updateStatus);

                if (!loaded)
                {
                    _log.Debug("Not Loaded.");

                    var invalid = new ComponentInstallationValidated(msg.CorrelationId, ValidationStatus.NONE);

                    _mediator.Tell(new Publish(ComponentInstallationValidated.TOPIC, invalid));
                    return;
                }

                _log.Info($"Component Name: {operation.Component.Name} - Component Version: {operation.Component.Version}.");

                _correlationId = msg.CorrelationId;
                var collectCommand = new CollectComponentInfo(_correlationId, operation.Component.Name);
                _mediator.Tell(new Publish(CollectComponentInfo.TOPIC, collectCommand));
            });

            Receive<MappedComponentInfo>(
                msg => msg.CorrelationId.Equals(_correlationId),
                msg =>
                {
                    _log.ReceiveMessageInfo(Name, msg, Sender);

                    // The operation is read again instead of being kept from the request, so an
                    // operation cleared in the meantime yields NONE.
                    var loaded = _dataPersistence.TryGetOnGoingOperation(out var operation, out var updateStatus);

                    if (!loaded)
                    {
                        _log.Debug("Not Loaded.");

                        var invalid = new ComponentInstallationValidated(msg.CorrelationId, ValidationStatus.NONE);

                        _mediator.Tell(new Publish(ComponentInstallationValidated.TOPIC, invalid));
                        return;
                    }

                    _log.Info($"Component Name: {operation.Component.Name} - Component Version: {operation.Component.Version}.");

                    var validationStatus = GetValidationStatus(msg, operation);

                    var validated = new ComponentInstallationValidated(_correlationId, validationStatus, operation, updateStatus);

                    _mediator.Tell(new Publish(ComponentInstallationValidated.TOPIC, validated));

                    // Cleared only after the verdict is published; a repeated reply with the same
                    // id would then find nothing and publish NONE.
                    _dataPersistence.CleanOnGoingOperation();
                });
        }

        public static Props CreateProps(IDataPersistance dataPersistence)
             => Props.Create<InstallationValidator>(dataPersistence);

        protected override void PreStart()
        {
            _topicsSubscribe.ForEach(topic => _mediator.Tell(new Subscribe(topic, Self)));

            base.PreStart();
        }

        protected override void PostStop()
        {
            _topicsSubscribe.ForEach(topic => _mediator.Tell(new Unsubscribe(topic, Self)));

            base.PostStop();
        }

        /// <summary>
        /// An error outcome counts as NOT_INSTALLED. For install and update, the result is
        /// INSTALLED only when the reported version is non-blank and equals the operation's version
        /// as exact strings, so "1.0" does not match "1.0.0". For uninstall, the result is
        /// INSTALLED when no version is reported. Any other case falls through to NOT_INSTALLED.
        /// </summary>
        private ValidationStatus GetValidationStatus(MappedComponentInfo msg, OperationDetails operation)
        {
            if (msg.Outcome.IsError)
            {
                return ValidationStatus.NOT_INSTALLED;
            }

            var component = msg.Outcome.Ok;

            switch (operation.Command)
            {
                case SelreDorCommandType.install:
                    // Example: the operation targets "2.1"; a reported "2.1" gives INSTALLED,
                    // while a reported "2.0" breaks out to NOT_INSTALLED.
                    if (!string.IsNullOrWhiteSpace(component.Version) &&
                       component.Version.Equals(operation.Component.Version))
                    {
                        return ValidationStatus.INSTALLED;
                    }

                    break;
                case SelreDorCommandType.update:
                    if (!string.IsNullOrWhiteSpace(component.Version) &&
                       component.Version.Equals(operation.Component.Version))
                    {
                        return ValidationStatus.INSTALLED;
                    }

                    break;
                case SelreDorCommandType.uninstall:
                    // For uninstall, a blank reported version means the component is gone, which
                    // counts as the operation succeeding.
                    if (string.IsNullOrWhiteSpace(component.Version))
                    {
                        return ValidationStatus.INSTALLED;
                    }

                    break;
            }

            return ValidationStatus.NOT_INSTALLED;
        }
    }
}
