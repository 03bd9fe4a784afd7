/*
 * Resolves a connection-status request into a GET against the configured base URL and turns the
 * reply into a `ConnectionStatusUpdated`. Each reply goes back to whichever actor delivered the
 * message being handled. A restart after an exception still answers the last command with
 * `UNKNOWN`.
 */
using System;
using Akka.Actor;
using Akka.Event;
using Ixdalin.CloudConnector.Akka.Extensions;
using Ixdalin.CloudConnector.Akka.Features.Connection;
using Ixdalin.CloudConnector.Akka.Features.Connection.Messages.Commands;
using Ixdalin.CloudConnector.Akka.Features.Connection.Messages.Events;
using Ixdalin.CloudConnector.Akka.Http.Configurations;
using Ixdalin.Http.Akka;
using Ixdalin.Http.Akka.Extensions;
using Ixdalin.Http.Akka.Messages.Commands;
using Ixdalin.Http.Akka.Messages.Events;

namespace CloudConnector.Akka.Http.Actors
{
    public class ConnectionMapper : ReceiveActor
    {
        public const string Name = "ConnectionMapper";

        private readonly ILoggingAdapter _log;
        private readonly CloudConnectorHttpOptions _options;
        /// <summary>
        /// Holds only the most recent command's id and sender, which `PreRestart` uses for its
        /// reply.
        /// </summary>
        private Guid _requesterId;
        private IActorRef _sender;

        public const string ENDPOINT = "suiteconnstatus";

        public ConnectionMapper(CloudConnectorHttpOptions options)
        {
            ArgumentNullException.ThrowIfNull(options, nameof(options));

            _options = options;
            _log = Context.GetLogger();

            Receive<FetchConnectionStatus>(msg =>
            {
                _log.ReceiveMessageInfo(Name, msg, Sender);

                _requesterId = msg.CorrelationId;
                _sender = Sender;

                // Relative resolution depends on the base path: a base ending in /api/ gives
                // .../api/suiteconnstatus, while one ending in /api without the slash replaces the
                // last segment, giving .../suiteconnstatus.
                var url = new Uri(new Uri(_options.Url), ENDPOINT).ToString();

                var request = new HttpRequest(
                    msg.CorrelationId,
                    HttpRequestType.GET,
                    url);

                // The request is not sent to an HTTP actor directly but returned to the command's
                // sender, with the command's correlation id so the result can be routed back here.
                Sender.Tell(request);
            });

            Receive<HttpRequestExecuted>(
                msg => msg.Response.IsOk,
                msg =>
                {
                    _log.ReceiveMessageInfo(Name, msg, Sender);

                    var httpResponse = msg.Response.Ok;

                    // `UNKNOWN` stays unless the status is 200 and the body contains one of the
                    // exact phrases below, so a 204 or a body like "connected":true with no spaces
                    // leaves it unchanged.
                    var status = new ConnectionStatusUpdated(msg.CorrelationId, ConnectionStatus.UNKNOWN);
                    if (httpResponse.StatusCode.Equals(200))
                    {
                        if (httpResponse.Content.Contains("\"connected\" : true", StringComparison.OrdinalIgnoreCase))
                        {
                            status = new ConnectionStatusUpdated(msg.CorrelationId, ConnectionStatus.ONLINE);
                        }

                        // This check runs second, so a body containing both phrases ends as
                        // `OFFLINE`.
                        if (httpResponse.Content.Contains("\"connected\" : false", StringComparison.OrdinalIgnoreCase))
                        {
                            status = new ConnectionStatusUpdated(msg.CorrelationId, ConnectionStatus.OFFLINE);
                        }
                    }

                    Sender.Tell(status);
                });

            // Any error response, whatever its cause, is reported as `CLOUD_CONNECTOR_DOWN`, not
            // `UNKNOWN`.
            Receive<HttpRequestExecuted>(
                msg => msg.Response.IsError,
                msg =>
                {
                    _log.ReceiveMessageInfo(Name, msg, Sender);

                    var status = new ConnectionStatusUpdated(msg.CorrelationId,
                        ConnectionStatus.CLOUD_CONNECTOR_DOWN);

                    Sender.Tell(status);
                });
        }

        public static Props CreateProps(CloudConnectorHttpOptions options)
        {
            return Props.Create<ConnectionMapper>(options);
        }

        /// <summary>
        /// Before the actor is recreated, the last recorded sender gets an `UNKNOWN` status for the
        /// last recorded correlation id, so that command still receives a status.
        /// </summary>
        protected override void PreRestart(Exception cause, object? message)
        {
            // Only called when unexpected exception occurs

            var status = new ConnectionStatusUpdated(_requesterId, ConnectionStatus.UNKNOWN);

            _sender.Tell(status);

            base.PreRestart(cause, message);
        }
    }
}
