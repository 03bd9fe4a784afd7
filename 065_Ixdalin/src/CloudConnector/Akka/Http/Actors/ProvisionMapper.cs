/*
 * Turns a ProvisionDevice command into an HTTP POST and the HTTP outcome back into a
 * DeviceProvisioned event. The actor starts in Ready. On ProvisionDevice it builds a Basic
 * Authorization header and a JSON body holding the callback URL, switches to Provisioning and
 * tells the request to the command's sender. In Provisioning, an HttpRequestExecuted error maps to
 * CLOUD_CONNECTOR_DOWN and an ok response maps through its status code, each answered to the
 * sender of that reply. The stored requester fields are read only when the actor restarts.
 */
using Akka.Actor;
using Akka.Event;
using Ixdalin.CloudConnector.Akka.Extensions;
using Ixdalin.CloudConnector.Akka.Features.Register;
using Ixdalin.CloudConnector.Akka.Features.Register.Messages.Commands;
using Ixdalin.CloudConnector.Akka.Features.Register.Messages.Events;
using Ixdalin.CloudConnector.Akka.Http.Configurations;
using Ixdalin.CloudConnector.Akka.Http.ValueObject;
using Ixdalin.Http.Akka;
using Ixdalin.Http.Akka.Extensions;
using Ixdalin.Http.Akka.Messages.Commands;
using Ixdalin.Http.Akka.Messages.Events;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Text;

namespace CloudConnector.Akka.Http.Actors
{
    public class ProvisionMapper : ReceiveActor
    {
        public const string Name = nameof(ProvisionMapper);
        public const string ENDPOINT_PROVISIONING = "provisioning";

        private readonly ILoggingAdapter _log;
        private readonly CloudConnectorHttpOptions _options;

        #region State
        /// <summary>
        /// Correlation id and sender of the latest ProvisionDevice, kept so PreRestart can still
        /// answer that requester.
        /// </summary>
        private Guid _requesterId;
        private IActorRef _sender;
        private IDictionary<string, string> _headers;
        #endregion

        public ProvisionMapper(CloudConnectorHttpOptions options)
        {
            ArgumentNullException.ThrowIfNull(options);
            _options = options;
            _log = Context.GetLogger();

            // Handlers are registered only through Become, so at first the actor matches
            // ProvisionDevice alone.
            Become(Ready);
        }

        public static Props CreateProps(CloudConnectorHttpOptions options) =>
        Props.Create<ProvisionMapper>(options);

        protected override void PreRestart(Exception cause, object message)
        {
            // Tells the last requester UNKNOWN before restarting, so a failure still yields a
            // reply under the stored correlation id.
            var response = new DeviceProvisioned(_requesterId, ProvisionStatus.UNKNOWN);
            _sender.Tell(response);

            base.PreRestart(cause, message);
        }

        private void Ready()
        {
            Receive<ProvisionDevice>(msg =>
            {
                _log.ReceiveMessageInfo(Name, msg, Sender);

                _requesterId = msg.CorrelationId;
                _sender = Sender;

                // HTTP Basic credentials are user and password joined by a colon, then Base64:
                // "user" and "pw" give "dXNlcjpwdw==". The text is taken as UTF-8, so non-ASCII
                // characters are kept.
                var authPayload = $"{msg.Data.Username}:{msg.Data.Password}";
                var credentials = Convert.ToBase64String(Encoding.UTF8.GetBytes(authPayload));

                _headers = new Dictionary<string, string>
                {
                    { "Authorization", "Basic " + credentials },
                };

                // Relative URI resolution: a base path of /api/ yields /api/provisioning, but /api
                // without a trailing slash yields /provisioning.
                var resource = new Uri(new Uri(_options.Url), ENDPOINT_PROVISIONING).ToString();
                var content = JsonConvert.SerializeObject(new ProvisioningPayload(_options.ProvisioningCallbackUrl));

                // From here only HttpRequestExecuted is matched, so a further ProvisionDevice goes
                // unhandled.
                Become(Provisioning);

                var request = new HttpRequest(
                    correlationId: msg.CorrelationId,
                    request: HttpRequestType.POST,
                    url: resource,
                    body: content,
                    headers: _headers.AsReadOnly()
                );

                Sender.Tell(request);
            });
        }

        private void Provisioning()
        {
            // Handlers are tried in registration order, and a reply that is neither error nor ok
            // matches neither and is unhandled.
            Receive<HttpRequestExecuted>(msg => msg.Response.IsError, msg =>
            {
                _log.ReceiveMessageInfo(Name, msg, Sender);

                var response = new DeviceProvisioned(msg.CorrelationId, ProvisionStatus.CLOUD_CONNECTOR_DOWN);
                Sender.Tell(response);
            });

            Receive<HttpRequestExecuted>(msg => msg.Response.IsOk, msg =>
            {
                _log.ReceiveMessageInfo(Name, msg, Sender);

                var resp = msg.Response.Ok;
                var status = ProvisionStatus.GetProvisionStatus(resp.StatusCode);

                _log.Debug($"Mapping Status | StatusCode: {resp.StatusCode} => MappedCode: {status.Value}");

                // A non-success mapped status is only logged, and the reply is still sent carrying
                // that status.
                if (!status.Success)
                {
                    _log.Warning($"Http request fail to execute");
                }

                var response = new DeviceProvisioned(msg.CorrelationId, status);
                Sender.Tell(response);
            });
        }
    }
}
