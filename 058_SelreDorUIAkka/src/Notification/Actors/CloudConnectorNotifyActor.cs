/*
 * Handles one Cloud Connector notification per actor instance and then stops. Ready registers
 * handlers that pick the notification by the runtime type of its Status, or of its Data for
 * registration info. Each handler maps the connector value to the UI domain enum by matching its
 * Name string, wraps it in a DTO and passes it to the hub helper. It then queues a PoisonPill so
 * the actor stops itself. A notification that matches no handler goes to Unhandled, which only
 * logs it, so that instance stays alive.
 */
using System.Diagnostics.CodeAnalysis;
using Akka.Actor;
using Akka.Event;
using Akka.Logger.Serilog;
using Ixdalin.Foundation;
using Ixdalin.Foundation.Akka.LogHandler;
using Ixdalin.Foundation.Collections.Generic;
using CloudConnector.Akka;
using CloudConnector.Akka.Configurations;
using CloudConnector.Akka.Messages.Commands;
using CloudConnector.Akka.Messages.Events;
using CloudConnector.Akka.Messages.Queries;
using SelreDor.UI.SignalR.CloudConnector;
using CloudConnectionDetails = SelreDor.UI.Domain.DTOs.CloudConnectionDetails;
using CloudRegistrationDetails = SelreDor.UI.Domain.DTOs.CloudRegistrationDetails;
using CCRegistrationStatus = CloudConnector.Akka.RegistrationStatus;
using CCConnectionStatus = CloudConnector.Akka.ConnectionStatus;
using CCRegisterStatus = CloudConnector.Akka.RegisterStatus;
using CCUnregisterStatus = CloudConnector.Akka.UnregisterStatus;
using RegisterStatus = SelreDor.UI.Domain.Enumerations.RegisterStatus;
using RegistrationStatus = SelreDor.UI.Domain.Enumerations.RegistrationStatus;
using CloudConnectionStatus = SelreDor.UI.Domain.Enumerations.CloudConnectionStatus;
using UnregisterStatus = SelreDor.UI.Domain.Enumerations.UnregisterStatus;
using RegistrationDetails = SelreDor.UI.Domain.DTOs.RegistrationDetails;
using RegistrationResult = SelreDor.UI.Domain.DTOs.RegistrationResult;
using CloudConnector.Akka.Exceptions;
using CloudConnector.Akka.ValueObject;
using UnregistrationResult = SelreDor.UI.Domain.DTOs.UnregistrationResult;
using RegistrationInfoErrorCode = SelreDor.UI.Domain.Enumerations.RegistrationInfoErrorCode;
using CCRegistrationInfoErrorCode = CloudConnector.Akka.RegistrationInfoErrorCode;

namespace SelreDor.UI.Akka.Notification.Actors
{
    /// <summary>
    /// Receive and evaluate the notification from Cloud Connector.
    /// Will sent respective response to HUB after that.
    /// </summary>
    public class CloudConnectorNotifyActor : ReceiveActor
    {
        #region Constant

        /// <summary>
        /// Used as the log source name, and by ClusterNotifyActor as the worker name when it hands
        /// over a CloudConnectorNotification.
        /// </summary>
        public const string NAME = "CloudConnectorNotifyActor";

        #endregion

        #region Fields

        private readonly ILogging _log;

        private readonly CloudConnectorHubHelper _cloudConnectorHubHelper;

        #endregion

        #region Constructor

        public CloudConnectorNotifyActor(CloudConnectorHubHelper cloudConnectorHubHelper)
        {
            // The helper is checked with ThrowIfNull at construction and then shared by every
            // handler in Ready.
            _cloudConnectorHubHelper = cloudConnectorHubHelper.ThrowIfNull(nameof(cloudConnectorHubHelper));

            // Log entries from this actor are tagged with NAME and written through the Serilog
            // adapter.
            _log = new Logging(NAME, Context.GetLogger<SerilogLoggingAdapter>());

            // Without this call no Receive handlers are registered, so every message would fall
            // through to Unhandled.
            Become(Ready);
        }

        /// <summary>
        /// Props.Create passes the helper to the constructor by reflection, so a missing or
        /// mismatched argument only fails when the actor is created.
        /// </summary>
        public static Props CreateProps(CloudConnectorHubHelper cloudConnectorHubHelper) =>
            Props.Create<CloudConnectorNotifyActor>(cloudConnectorHubHelper);

        #endregion

        /// <summary>
        /// Base is not called, so no unhandled-message event is published and the actor is not
        /// stopped; the message type is only logged at debug level.
        /// </summary>
        protected override void Unhandled(object message)
        {
            _log.Debug(message.GetType().Name, "Message Unhandle");
        }

        protected override void PreStart()
        {
            base.PreStart();
        }

        protected override void PostStop()
        {
            base.PostStop();
        }

        // ReSharper disable once MemberCanBePrivate.Global
        /// <summary>
        /// Default state of receiving message.
        /// </summary>
        private void Ready()
        {
            // Handlers are tried in the order they are registered, and the first one whose
            // predicate is true takes the message. Each predicate tests the Status type, so the
            // `as` cast below cannot yield null.
            Receive<CloudConnectorNotification>(msg => msg.Status is CCRegistrationStatus, msg =>
            {
                var status = msg.Status as CCRegistrationStatus;
                var notifyResult = new CloudRegistrationDetails(ConvertStatus(status!), status!.Description);
                _cloudConnectorHubHelper.CloudConnectorRegistrationStatusUpdatedAsync(notifyResult);
                // The PoisonPill is queued behind any messages already in the mailbox, so those
                // are still handled before the actor stops.
                Self.Tell(PoisonPill.Instance);
            });

            Receive<CloudConnectorNotification>(msg => msg.Status is CCConnectionStatus, msg =>
            {
                var ccConnectionStatus = msg.Status as CCConnectionStatus;
                var notifyResult = new CloudConnectionDetails(ConvertStatus(ccConnectionStatus!), ccConnectionStatus!.Description);
                _cloudConnectorHubHelper.CloudConnectorStatusUpdatedAsync(notifyResult);
                Self.Tell(PoisonPill.Instance);
            });

            Receive<CloudConnectorNotification>(msg => msg.Status is CCRegisterStatus, msg =>
            {
                // A null Name is logged as an empty string; the conversion below still reads Name
                // and falls through to UNKNOWN.
                _log.Info("CloudConnectorNotification", "RegisterStatus", msg.Status.Name ?? "");
                var ccstatus = msg.Status as CCRegisterStatus;
                // RegistrationResult carries the mapped status together with the connector's own
                // Success flag and Description, so the two are passed on as given and not
                // cross-checked.
                var notifyResult = new RegistrationResult(ConvertStatus(ccstatus!), ccstatus!.Success, ccstatus.Description);
                _cloudConnectorHubHelper.CloudConnectorRegistrationProcessedAsync(notifyResult);
                Self.Tell(PoisonPill.Instance);
            });

            Receive<CloudConnectorNotification>(msg => msg.Status is CCUnregisterStatus, msg =>
            {
                _log.Info("CloudConnectorNotification", "UnregisterStatus", msg.Status.Name ?? "");
                var ccstatus = msg.Status as CCUnregisterStatus;
                var notifyResult = new UnregistrationResult(ConvertStatus(ccstatus!), ccstatus!.Success, ccstatus.Description);
                _cloudConnectorHubHelper.CloudConnectorUnregistrationProcessedAsync(notifyResult);
                Self.Tell(PoisonPill.Instance);
            });

            Receive<CloudConnectorNotification>(msg => msg.Status is CCRegistrationInfoErrorCode, msg =>
            {
                _log.Info("CloudConnectorNotification", "RegistrationInfo", msg.Status.Name ?? "");
                // The predicate already guarantees the type, so ConvertErrorCode receives a
                // non-null value even though the cast has no null-forgiving operator.
                var convertedErrorCode = ConvertErrorCode(msg.Status as CCRegistrationInfoErrorCode);
                _cloudConnectorHubHelper.CloudConnectorRegistrationInfoErrorAsync(convertedErrorCode);
                Self.Tell(PoisonPill.Instance);
            });

            // This Data check is registered last. A notification whose Status matches an earlier
            // predicate is handled there, and its Data is never read.
            Receive<CloudConnectorNotification>(msg => msg.Data is RegistrationData, msg =>
            {
                var ccregisterData = msg.Data as RegistrationData;
                // The empty-string fallback only affects the log entry; RegistrationDetails
                // receives RemoteID unchanged, including null.
                _log.Info("CloudConnectorNotification", "RegistrationInfo", ccregisterData!.RemoteID ?? "");
                var notifyResult = new RegistrationDetails(ccregisterData.RemoteID);
                _cloudConnectorHubHelper.CloudConnectorRegistrationInfoAsync(notifyResult);
                Self.Tell(PoisonPill.Instance);
            });
        }

        /// <summary>
        /// Maps by Name text, not by instance. The string switch is case-sensitive, so "ONLINE"
        /// gives ONLINE but "online" falls to the default UNKNOWN. Like the other converters it is
        /// public and static, so it can be called without an actor.
        /// </summary>
        public static CloudConnectionStatus ConvertStatus(CCConnectionStatus status)
        {
            return status.Name switch
            {
                "UNKNOWN" => CloudConnectionStatus.UNKNOWN,
                "CLOUD_CONNECTOR_DOWN" => CloudConnectionStatus.CLOUD_CONNECTOR_DOWN,
                "OFFLINE" => CloudConnectionStatus.OFFLINE,
                "ONLINE" => CloudConnectionStatus.ONLINE,
                _ => CloudConnectionStatus.UNKNOWN
            };
        }

        /// <summary>
        /// A name missing from the list gives UNKNOWN, the same result as the explicit "UNKNOWN"
        /// case, so the caller cannot tell the two apart.
        /// </summary>
        public static RegistrationStatus ConvertStatus(CCRegistrationStatus status)
        {
            return status.Name switch
            {
                "UNKNOWN" => RegistrationStatus.UNKNOWN,
                "CLOUD_CONNECTOR_DOWN" => RegistrationStatus.CLOUD_CONNECTOR_DOWN,
                "NOT_REGISTERED" => RegistrationStatus.NOT_REGISTERED,
                "REGISTERED" => RegistrationStatus.REGISTERED,
                _ => RegistrationStatus.UNKNOWN
            };
        }

        /// <summary>
        /// Each listed name maps to the member of the same name, for example "WRONG_CREDENTIALS" to
        /// WRONG_CREDENTIALS. Any other name, including a new one the connector might add, becomes
        /// UNKNOWN.
        /// </summary>
        public static RegisterStatus ConvertStatus(CCRegisterStatus status)
        {
            return status.Name switch
            {
                "SUCCESS" => RegisterStatus.SUCCESS,
                "UNKNOWN" => RegisterStatus.UNKNOWN,
                "CLOUD_CONNECTOR_DOWN" => RegisterStatus.CLOUD_CONNECTOR_DOWN,
                "NO_CONNECTIVITY" => RegisterStatus.NO_CONNECTIVITY,
                "WRONG_CREDENTIALS" => RegisterStatus.WRONG_CREDENTIALS,
                "PROVISIONING_FAILURE" => RegisterStatus.PROVISIONING_FAILURE,
                "CERTIFICATE_FAILURE" => RegisterStatus.CERTIFICATE_FAILURE,
                "SERVICE_UNAVAILABLE" => RegisterStatus.SERVICE_UNAVAILABLE,
                "REQUEST_ERROR" => RegisterStatus.REQUEST_ERROR,
                "UNSUPPORTED_TYPE" => RegisterStatus.UNSUPPORTED_TYPE,
                "OUTDATED_VERSION" => RegisterStatus.OUTDATED_VERSION,
                "USER_AUTHORIZATION_ERROR" => RegisterStatus.USER_AUTHORIZATION_ERROR,
                "IOT_DISABLED" => RegisterStatus.IOT_DISABLED,
                "NO_DEFAULT_COMPANY" => RegisterStatus.NO_DEFAULT_COMPANY,
                "ACCESS_DENIED" => RegisterStatus.ACCESS_DENIED,
                "DUPLICATE_SERIAL_NUMBER" => RegisterStatus.DUPLICATE_SERIAL_NUMBER,
                "DEVICE_STILL_IN_USE" => RegisterStatus.DEVICE_STILL_IN_USE,
                "CERTIFICATE_CANT_BE_ISSUED" => RegisterStatus.CERTIFICATE_CANT_BE_ISSUED,
                "CERTIFICATE_DONT_MATCH_CSR" => RegisterStatus.CERTIFICATE_DONT_MATCH_CSR,
                _ => RegisterStatus.UNKNOWN
            };
        }

        /// <summary>
        /// Covers success, the two certificate and provisioning cleanup errors, and the connector
        /// being down. Everything else becomes UNKNOWN.
        /// </summary>
        public static UnregisterStatus ConvertStatus(CCUnregisterStatus status)
        {
            return status.Name switch
            {
                "UNKNOWN" => UnregisterStatus.UNKNOWN,
                "CLOUD_CONNECTOR_DOWN" => UnregisterStatus.CLOUD_CONNECTOR_DOWN,
                "SUCCESS" => UnregisterStatus.SUCCESS,
                "ERROR_DELETING_DEVICE_CERTIFICATE" => UnregisterStatus.ERROR_DELETING_DEVICE_CERTIFICATE,
                "ERROR_DELETING_PROVISIONING_CONFIGURATION" => UnregisterStatus.ERROR_DELETING_PROVISIONING_CONFIGURATION,
                _ => UnregisterStatus.UNKNOWN
            };
        }

        /// <summary>
        /// Used only for registration-info failures. "DATA_UNAVAILABLE" keeps its meaning, and
        /// unmatched names fall back to UNKNOWN.
        /// </summary>
        public static RegistrationInfoErrorCode ConvertErrorCode(CCRegistrationInfoErrorCode errorCode)
        {
            return errorCode.Name switch
            {
                "UNKNOWN" => RegistrationInfoErrorCode.UNKNOWN,
                "DATA_UNAVAILABLE" => RegistrationInfoErrorCode.DATA_UNAVAILABLE,
                "CLOUD_CONNECTOR_DOWN" => RegistrationInfoErrorCode.CLOUD_CONNECTOR_DOWN,
                _ => RegistrationInfoErrorCode.UNKNOWN
            };
        }
    }
}
