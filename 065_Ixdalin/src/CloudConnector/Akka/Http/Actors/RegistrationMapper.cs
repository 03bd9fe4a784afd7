/*
 * Asks the remote service over HTTP whether this device is registered and reports the answer as a
 * RegistrationStatusUpdated event. A FetchRegistrationStatus command becomes a GET on the
 * provisioning endpoint, told back to the command's sender. The HttpRequestExecuted that comes
 * back is answered to its own sender. There is no Become here, so all three handlers stay active
 * the whole time.
 */
using Akka.Actor;
using Akka.Event;
using Ixdalin.CloudConnector.Akka.Extensions;
using Ixdalin.CloudConnector.Akka.Features.Register;
using Ixdalin.CloudConnector.Akka.Features.Register.Messages.Commands;
using Ixdalin.CloudConnector.Akka.Features.Register.Messages.Events;
using Ixdalin.CloudConnector.Akka.Http.Configurations;
using Ixdalin.Http.Akka;
using Ixdalin.Http.Akka.Extensions;
using Ixdalin.Http.Akka.Messages.Commands;
using Ixdalin.Http.Akka.Messages.Events;
using System;

namespace CloudConnector.Akka.Http.Actors
{
    public class RegistrationMapper : ReceiveActor
    {
        public const string Name = nameof(RegistrationMapper);
        public const string ENDPOINT = "provisioning";

        private readonly ILoggingAdapter _log;
        private readonly CloudConnectorHttpOptions _options;

        #region State
        /// <summary>
        /// Latest requester and correlation id, read only by PreRestart.
        /// </summary>
        private Guid _requesterId;
        private IActorRef _sender;
        #endregion

        public RegistrationMapper(CloudConnectorHttpOptions options)
        {
            ArgumentNullException.ThrowIfNull(options);
            _options = options;
            _log = Context.GetLogger();

            Receive<FetchRegistrationStatus>(msg =>
            {
                _log.ReceiveMessageInfo(Name, msg, Sender);

                _requesterId = msg.CorrelationId;
                _sender = Sender;

                // Same relative resolution as in ProvisionMapper: the base URL needs a trailing
                // slash for its last path segment to be kept.
                var resource = new Uri(new Uri(_options.Url), ENDPOINT).ToString();

                var request = new HttpRequest(
                    correlationId: msg.CorrelationId,
                    request: HttpRequestType.GET,
                    url: resource
                );

                Sender.Tell(request);
            });

            Receive<HttpRequestExecuted>(msg => msg.Response.IsOk, msg =>
            {
                _log.ReceiveMessageInfo(Name, msg, Sender);

                var resp = msg.Response.Ok;

                // Starts as UNKNOWN, so any ok status other than 200 or 404, say 500 or 302,
                // reports UNKNOWN.
                var response = new RegistrationStatusUpdated(msg.CorrelationId, RegistrationStatus.UNKNOWN);
                if (resp.StatusCode.Equals(200))
                {
                    response = new RegistrationStatusUpdated(msg.CorrelationId, RegistrationStatus.REGISTERED);
                }
                else if (resp.StatusCode.Equals(404))
                {
                    response = new RegistrationStatusUpdated(msg.CorrelationId, RegistrationStatus.NOT_REGISTERED);
                }

                Sender.Tell(response);
            });

            // An error result is reported as CLOUD_CONNECTOR_DOWN whatever it contains.
            Receive<HttpRequestExecuted>(msg => msg.Response.IsError, msg =>
            {
                _log.ReceiveMessageInfo(Name, msg, Sender);

                var response = new RegistrationStatusUpdated(msg.CorrelationId, RegistrationStatus.CLOUD_CONNECTOR_DOWN);
                Sender.Tell(response);
            });
        }

        public static Props CreateProps(CloudConnectorHttpOptions options) =>
        Props.Create<RegistrationMapper>(options);

        /// <summary>
        /// Answers the stored requester with UNKNOWN before restarting, so the latest caller still
        /// gets a reply under its correlation id.
        /// </summary>
        protected override void PreRestart(Exception cause, object message)
        {
            var response = new RegistrationStatusUpdated(_requesterId, RegistrationStatus.UNKNOWN);
            _sender.Tell(response);

            base.PreRestart(cause, message);
        }
    }
}
