/*
 * Turns a single cloud-connector notification into a UI update and then stops the actor. The
 * handlers registered in Ready check the runtime type of the message's Status, or failing that its
 * Data. The matching handler logs the notification and maps the status onto a UI enumeration with
 * one of the static converters. It then wraps the result in a DTO, starts the matching hub-helper
 * call without awaiting it, and sends itself a PoisonPill. Each actor instance is therefore meant
 * to handle one notification.
 */
using Akka.Actor;
using Akka.Event;

using Ixdalin.CloudConnector.Akka.Features.RemoteInfo;
using Ixdalin.CloudConnector.Akka.Messages.Contract;
using Ixdalin.CloudConnector.Akka.Messages.Events;
using Ixdalin.Foundation;

using SelreDor.UI.CrossCutting.Extensions;
using SelreDor.UI.Domain.DTOs;
using SelreDor.UI.Domain.Enumerations;
using SelreDor.UI.SignalR.CloudConnector;

using static Ixdalin.Foundation.ObjectExtensions;

namespace SelreDor.UI.Akka.Features.Notification.Actors
{
    using Features = Ixdalin.CloudConnector.Akka.Features;

    /// <summary>
    /// Each notification should be handled by a new instance made through CreateProps, since a
    /// handled message stops the actor.
    /// </summary>
    internal sealed class CloudConnectorNotifyActor : ReceiveActor
    {
        /// <summary>
        /// Evaluates to the class name, so it can serve as a fixed actor name.
        /// </summary>
        public const string NAME = nameof(CloudConnectorNotifyActor);

        /// <summary>
        /// Shared by all handlers; it is the only way results leave this actor.
        /// </summary>
        private readonly ICloudConnectorHubHelper _cloudConnectorHubHelper;
        private readonly ILoggingAdapter _log;

        public CloudConnectorNotifyActor(ICloudConnectorHubHelper cloudConnectorHubHelper)
        {
            _cloudConnectorHubHelper = cloudConnectorHubHelper.ThrowIfNull();
            _log = Logging.GetLogger(Context);

            // Installs the receive handlers before any message is processed; without this call no
            // handlers would be registered.
            Become(Ready);
        }

        public static Props CreateProps(ICloudConnectorHubHelper cloudConnectorHubHelper)
        {
            // Akka picks the constructor that matches the supplied argument, so the helper passed
            // here reaches the constructor at delivery time.
            return Props.Create<CloudConnectorNotifyActor>(cloudConnectorHubHelper);
        }

        /// <summary>
        /// Handlers are tried in registration order and the first matching predicate wins. A
        /// message whose Status matches none of the five status types falls through to the
        /// RemoteData handler. A message matching no predicate stays unhandled, and this actor is
        /// not stopped.
        /// </summary>
        private void Ready()
        {
            Receive<CloudConnectorNotification>(msg => msg.Status is Features.Register.RegistrationStatus, msg =>
            {
                _log.Info(msg.CorrelationId, msg.GetType().Name, Sender, $"CloudRegistrationStatus: {msg.Status.Name}");
                // The predicate has already proven the type, so the cast cannot yield null here.
                var status = (msg.Status as Features.Register.RegistrationStatus)!;
                var cloudRegistrationStatus = ConvertStatus(status);

                var dto = new CloudRegistrationDetails(cloudRegistrationStatus, status.Description);
                // Fire-and-forget: the hub call runs on the thread pool, the actor does not wait
                // for it, and any exception it throws is not observed here.
                _ = Task.Run(async () => await _cloudConnectorHubHelper.CloudConnectorRegistrationStatusUpdatedAsync(dto));

                // Self.Tell queues the PoisonPill behind messages already in the mailbox, so those
                // are still handled before the actor stops.
                Self.Tell(PoisonPill.Instance);
            });

            Receive<CloudConnectorNotification>(msg => msg.Status is Features.Connection.ConnectionStatus, msg =>
            {
                _log.Info(msg.CorrelationId, msg.GetType().Name, Sender, $"CloudConnectionStatus: {msg.Status.Name}");

                var status = (msg.Status as Features.Connection.ConnectionStatus)!;
                var dto = new CloudConnectionDetails(ConvertStatus(status), status.Description);
                // Unlike the other handlers, this call is not wrapped in Task.Run. It runs
                // synchronously on the actor's thread up to its first await, and the returned task
                // is discarded.
                _ = _cloudConnectorHubHelper.CloudConnectorStatusUpdatedAsync(dto);

                Self.Tell(PoisonPill.Instance);
            });

            Receive<CloudConnectorNotification>(msg => msg.Status is Features.Register.CertificateStatus, msg =>
            {
                _log.Info(msg.CorrelationId, msg.GetType().Name, Sender, $"CertificateStatus: {msg.Status.Name}");

                var status = (msg.Status as Features.Register.CertificateStatus)!;
                var certificateStatus = ConvertStatus(status);

                // Certificate and provision outcomes share the RegistrationResult DTO and the same
                // hub method, so the UI sees both as a registration result.
                var dto = new RegistrationResult(certificateStatus, status.Success, status.Description);
                _ = Task.Run(async () => await _cloudConnectorHubHelper.CloudConnectorRegistrationProcessedAsync(dto));

                Self.Tell(PoisonPill.Instance);
            });

            Receive<CloudConnectorNotification>(msg => msg.Status is Features.Register.ProvisionStatus, msg =>
            {
                _log.Info(msg.CorrelationId, msg.GetType().Name, Sender, $"ProvisionStatus: {msg.Status.Name}");

                var status = (msg.Status as Features.Register.ProvisionStatus)!;
                var cloudRegistrationStatus = ConvertStatus(status);

                var dto = new RegistrationResult(cloudRegistrationStatus, status.Success, status.Description);
                _ = Task.Run(async () => await _cloudConnectorHubHelper.CloudConnectorRegistrationProcessedAsync(dto));

                Self.Tell(PoisonPill.Instance);
            });

            Receive<CloudConnectorNotification>(msg => msg.Status is Features.Register.UnregisterStatus, msg =>
            {
                _log.Info(msg.CorrelationId, msg.GetType().Name, Sender, $"UnregisterStatus: {msg.Status.Name}");

                var status = (msg.Status as Features.Register.UnregisterStatus)!;
                var unregisterStatus = ConvertStatus(status);

                var dto = new UnregistrationResult(unregisterStatus, status.Success, status.Description);
                // Success and Description are copied from the source status alongside the
                // converted enumeration value.
                _ = Task.Run(async () => await _cloudConnectorHubHelper.CloudConnectorUnregistrationProcessedAsync(dto));

                Self.Tell(PoisonPill.Instance);
            });

            Receive<CloudConnectorNotification>(msg => msg.Status is Features.RemoteInfo.RemoteInfoErrorCode, msg =>
            {
                _log.Info(msg.CorrelationId, msg.GetType().Name, Sender, $"RemoteInfoError: {msg.Status.Name}");
                // Unlike the other status handlers, this sends the bare converted code instead of
                // a DTO.
                var errorCode = ConvertErrorCode((msg.Status as RemoteInfoErrorCode)!);

                _ = Task.Run(async () => await _cloudConnectorHubHelper.CloudConnectorRegistrationInfoErrorAsync(errorCode));

                Self.Tell(PoisonPill.Instance);
            });

            // Matches on Data rather than Status, so a message whose Status fits any earlier
            // handler is consumed there and never reaches this one.
            Receive<CloudConnectorNotification>(msg => msg.Data is Features.RemoteInfo.ValueObject.RemoteData, msg =>
            {
                var data = (msg.Data as Features.RemoteInfo.ValueObject.RemoteData)!;
                _log.Info(msg.CorrelationId, msg.GetType().Name, Sender, $"Remote ID: {data.RemoteID}");
                var dto = new RegistrationDetails(data.RemoteID);
                _ = Task.Run(async () => await _cloudConnectorHubHelper.CloudConnectorRegistrationInfoAsync(dto));

                Self.Tell(PoisonPill.Instance);
            });
        }

        /// <summary>
        /// Matching is by the Name string compared with nameof of each source member, so Name must
        /// equal the member's identifier. For example, "ONLINE" maps to
        /// CloudConnectionStatus.ONLINE, while any other name, such as one added later upstream,
        /// becomes UNKNOWN.
        /// </summary>
        public static CloudConnectionStatus ConvertStatus(Features.Connection.ConnectionStatus status)
        {
            return status.Name switch
            {
                nameof(Features.Connection.ConnectionStatus.CLOUD_CONNECTOR_DOWN) => CloudConnectionStatus.CLOUD_CONNECTOR_DOWN,
                nameof(Features.Connection.ConnectionStatus.OFFLINE) => CloudConnectionStatus.OFFLINE,
                nameof(Features.Connection.ConnectionStatus.ONLINE) => CloudConnectionStatus.ONLINE,
                _ => CloudConnectionStatus.UNKNOWN
            };
        }

        /// <summary>
        /// Same name-based matching; a status named "REGISTERED" gives
        /// RegistrationStatus.REGISTERED, and unlisted names give UNKNOWN.
        /// </summary>
        public static RegistrationStatus ConvertStatus(Features.Register.RegistrationStatus status)
        {
            return status.Name switch
            {
                nameof(Features.Register.RegistrationStatus.CLOUD_CONNECTOR_DOWN) => RegistrationStatus.CLOUD_CONNECTOR_DOWN,
                nameof(Features.Register.RegistrationStatus.NOT_REGISTERED) => RegistrationStatus.NOT_REGISTERED,
                nameof(Features.Register.RegistrationStatus.REGISTERED) => RegistrationStatus.REGISTERED,
                _ => RegistrationStatus.UNKNOWN
            };
        }

        /// <summary>
        /// Only DUPLICATE_SERIAL_NUMBER is mapped; every other certificate status name, whatever
        /// its Success flag, becomes RegisterStatus.UNKNOWN.
        /// </summary>
        public static RegisterStatus ConvertStatus(Features.Register.CertificateStatus status)
        {
            return status.Name switch
            {
                nameof(Features.Register.CertificateStatus.DUPLICATE_SERIAL_NUMBER) => RegisterStatus.DUPLICATE_SERIAL_NUMBER,
                _ => RegisterStatus.UNKNOWN
            };
        }

        public static RegisterStatus ConvertStatus(Features.Register.ProvisionStatus status)
        {
            // Maps to the same RegisterStatus enumeration as the certificate converter, so the UI
            // cannot tell from the value alone which source produced UNKNOWN.
            return status.Name switch
            {
                nameof(Features.Register.ProvisionStatus.SUCCESS) => RegisterStatus.SUCCESS,
                nameof(Features.Register.ProvisionStatus.CLOUD_CONNECTOR_DOWN) => RegisterStatus.CLOUD_CONNECTOR_DOWN,
                _ => RegisterStatus.UNKNOWN
            };
        }

        /// <summary>
        /// ERROR_DELETING_PROVISIONING_CONFIGURATION maps to the UI value of the same name,
        /// ERROR_DELETING_PROVISIONING_CONFIGURATION.
        /// </summary>
        public static UnregisterStatus ConvertStatus(Features.Register.UnregisterStatus status)
        {
            // Any name outside the four listed members falls back to UnregisterStatus.UNKNOWN.
            return status.Name switch
            {
                nameof(Features.Register.UnregisterStatus.CLOUD_CONNECTOR_DOWN) => UnregisterStatus.CLOUD_CONNECTOR_DOWN,
                nameof(Features.Register.UnregisterStatus.SUCCESS) => UnregisterStatus.SUCCESS,
                nameof(Features.Register.UnregisterStatus.ERROR_DELETING_DEVICE_CERTIFICATE) => UnregisterStatus.ERROR_DELETING_DEVICE_CERTIFICATE,
                nameof(Features.Register.UnregisterStatus.ERROR_DELETING_PROVISIONING_CONFIGURATION) => UnregisterStatus.ERROR_DELETING_PROVISIONING_CONFIGURATION,
                _ => UnregisterStatus.UNKNOWN
            };
        }

        /// <summary>
        /// Same name-based mapping for remote-info errors; for example, "DATA_UNAVAILABLE" gives
        /// RegistrationInfoErrorCode.DATA_UNAVAILABLE, and unknown names give UNKNOWN.
        /// </summary>
        public static RegistrationInfoErrorCode ConvertErrorCode(RemoteInfoErrorCode errorCode) =>
            errorCode.Name switch
            {
                nameof(RemoteInfoErrorCode.CLOUD_CONNECTOR_DOWN) => RegistrationInfoErrorCode.CLOUD_CONNECTOR_DOWN,
                nameof(RemoteInfoErrorCode.DATA_UNAVAILABLE) => RegistrationInfoErrorCode.DATA_UNAVAILABLE,
                _ => RegistrationInfoErrorCode.UNKNOWN
            };
    }
}
