/*
 * Confirms whether a recorded install, update or uninstall actually took effect, and talks to
 * other actors only through cluster pub-sub topics. A RegisterOnGoingOperation stores the
 * operation in the persistence service. A later ValidateComponentInstallation reads the operation
 * back, remembers the requestor and publishes CollectComponentInfo for that component. The
 * matching ComponentInfoCollected reply is compared with the stored operation, the result is
 * published as ComponentInstallationValidated, and the stored operation is then cleared. When
 * nothing is stored, either step publishes a NONE status at once.
 */
using System;
using System.Collections.Generic;
using Akka.Actor;
using Akka.Cluster.Tools.PublishSubscribe;
using Akka.Logger.Serilog;
using Ixdalin.Foundation;
using Ixdalin.Foundation.Akka.LogHandler;
using Ixdalin.Foundation.Collections.Generic;
using InstallationDomain.Akka.DTO;
using InstallationDomain.Akka.DTO.Interface;
using InstallationDomain.Akka.Messages.Commands;
using InstallationDomain.Akka.Messages.Events;
using InstallationDomain.Akka.Messages.Queries;
using InstallationDomain.Akka.Services.Contract;
using SharedDomain.Messages.Commands;

namespace InstallationDomain.Akka.Actors
{
    /// <summary>
    /// InstallationValidator Actor
    /// </summary>
    public class InstallationValidatorActor : ReceiveActor
    {
        public const string Name = "InstallationValidatorActor";

        private readonly ILogging _log;
        private readonly IActorRef _mediator;
        private readonly IInstallationPersistance _installationPersistance;
        /// <summary>
        /// Set by HandleCheckInstallation and used to filter ComponentInfoCollected, so only one
        /// validation is matched at a time. A second validate request overwrites it, and replies
        /// for the first request are then ignored.
        /// </summary>
        private Guid _requestorId;
        /// <summary>
        /// Subscribed in PreStart and unsubscribed in PostStop. Each topic name matches a message
        /// type handled in Ready.
        /// </summary>
        private readonly IEnumerable<string> _topicsSubscribe = new List<string>()
        {
            nameof(RegisterOnGoingOperation), nameof(ValidateComponentInstallation), nameof(ComponentInfoCollected)
        };

        public InstallationValidatorActor(IInstallationPersistance installationPersistance)
        {
            _installationPersistance = installationPersistance.ThrowIfNull(nameof(installationPersistance));
            _log = new Logging(Name, Context.GetLogger<SerilogLoggingAdapter>());
            _mediator = DistributedPubSub.Get(Context.System).Mediator;
            Become(Ready);
        }

        public static Props CreateProps(IInstallationPersistance installationPersistance) => 
            Props.Create(()=> new InstallationValidatorActor(installationPersistance));

        /// <summary>
        /// Messages with no matching handler are only logged at debug level. This includes
        /// ComponentInfoCollected for another requestor.
        /// </summary>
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
            Receive<RegisterOnGoingOperation>(msg =>
            {
                _log.Info(nameof(RegisterOnGoingOperation), $"Component: {msg.Operation.Component.Name}");
                // Only stores the operation and publishes no reply, so a caller learns nothing
                // until it sends ValidateComponentInstallation.
                _installationPersistance.PersistOnGoingOperation(msg.Operation);
            });

            Receive<ValidateComponentInstallation>(msg =>
            {
                _log.Info(nameof(ValidateComponentInstallation), $"RequesterId: {msg.RequestorId}");
                HandleCheckInstallation(msg);
            });

            // The predicate drops replies whose RequestorId differs from the one saved by the last
            // validate request. Those replies fall through to Unhandled.
            Receive<ComponentInfoCollected>(msg => msg.RequestorId.Equals(_requestorId), msg =>
            {
                _log.Info(nameof(ComponentInfoCollected), $"RequesterId: {msg.RequestorId}");
                HandleComponentInfoCollected(msg);
            });

        }

        private void HandleCheckInstallation(ValidateComponentInstallation msg)
        {
            // The update flag is discarded here. It is read again and forwarded in
            // HandleComponentInfoCollected.
            if (!_installationPersistance.TryGetOnGoingOperationPersisted(
                out IOperationDetails operationDetails, out _))
            {
                // With no stored operation there is nothing to check, so the requestor gets NONE
                // and _requestorId stays unchanged.
                var notificationResult =
                    new ComponentInstallationValidated(msg.RequestorId, ValidationStatus.NONE);
                _mediator.Tell(new Publish(nameof(ComponentInstallationValidated),
                    notificationResult, false));
                return;
            }

            _log.Info(nameof(ValidateComponentInstallation),
                $"Component Name: {operationDetails.Component.Name} - Component Version: {operationDetails.Component.Version}.");
            _requestorId = msg.RequestorId;

            // Whatever actor serves this topic reports what is actually present for the component
            // name. Its answer comes back as ComponentInfoCollected.
            _mediator.Tell(new Publish(nameof(CollectComponentInfo),
                new CollectComponentInfo(_requestorId, operationDetails.Component.Name),
                false));
        }

        private void HandleComponentInfoCollected(ComponentInfoCollected msg)
        {
            // The stored operation is read again, so the comparison uses whatever is stored now.
            // The doUpdate flag is forwarded unchanged.
            if (!_installationPersistance.TryGetOnGoingOperationPersisted(
                out IOperationDetails operationDetails, out var doUpdate))
            {
                var notificationResult =
                    new ComponentInstallationValidated(msg.RequestorId, ValidationStatus.NONE);
                _mediator.Tell(new Publish(nameof(ComponentInstallationValidated),
                    notificationResult, false));
                return;
            }
            _log.Info(nameof(ComponentInfoCollected), $"Component Name: {operationDetails.Component.Name} - Component Version: {operationDetails.Component.Version}.");

            ValidationStatus validationStatus = GetValidationStatus(msg, operationDetails);

            // Addressed with the RequestorId held in the stored operation, not the one on the
            // incoming message.
            ComponentInstallationValidated notification = new ComponentInstallationValidated(
                operationDetails.RequestorId,
                validationStatus,
                operationDetails,
                doUpdate);

            _mediator.Tell(new Publish(nameof(ComponentInstallationValidated), notification, false));
            // Clearing happens only after publishing and only on this path; the NONE paths leave
            // persistence untouched.
            _installationPersistance.CleanOnGoingOperationPersistance();
        }

        /// <summary>
        /// For install and update, the result is INSTALLED when the reported version is non-blank
        /// and equals the stored version exactly. For example, stored 2.1.0 with reported 2.1.0
        /// gives INSTALLED, while reported 2.0.0 or a blank version gives NOT_INSTALLED. For
        /// uninstall, the result is INSTALLED when no version is reported. An error result or any
        /// other command gives NOT_INSTALLED.
        /// </summary>
        private ValidationStatus GetValidationStatus(ComponentInfoCollected msg, IOperationDetails operation)
        {
            // Re-registers the Ready handlers. The actor is already in Ready, so the set of
            // handled messages does not change.
            Become(Ready);
            if (msg.Info.IsError)
            {
                return ValidationStatus.NOT_INSTALLED;
            }

            IComponentElement element = msg.Info.Ok;

            switch ((CommandType)operation.Command)
            {
                case CommandType.install:
                    if (!string.IsNullOrWhiteSpace(element.Version) &&
                        element.Version.Equals(operation.Component.Version))
                    {
                        return ValidationStatus.INSTALLED;
                    }
                    return ValidationStatus.NOT_INSTALLED;
                case CommandType.update:
                    if (!string.IsNullOrWhiteSpace(element.Version) &&
                        element.Version.Equals(operation.Component.Version))
                    {
                        return ValidationStatus.INSTALLED;
                    }

                    return ValidationStatus.NOT_INSTALLED;
                case CommandType.uninstall:
                    if (string.IsNullOrWhiteSpace(element.Version))
                    {
                        return ValidationStatus.INSTALLED;
                    }

                    return ValidationStatus.NOT_INSTALLED;
                default:
                    return ValidationStatus.NOT_INSTALLED;
            }
        }
    }
}
