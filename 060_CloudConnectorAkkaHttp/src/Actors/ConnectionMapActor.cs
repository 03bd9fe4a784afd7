/*
 * Worker that answers one FetchConnectionStatus by asking for an HTTP GET and turning the result
 * into a ConnectionStatusUpdated. On the command, it stores the requester id and sender and
 * replies with an HttpRequest for the status endpoint. The HttpRequestExecuted that follows is
 * mapped to a status and sent back to the actor that delivered it. A restart after an exception
 * sends UNKNOWN to the stored sender instead.
 */
using System;
using Akka.Actor;
using Akka.Logger.Serilog;
using Ixdalin.Foundation.Akka.LogHandler;
using CloudConnector.Akka.Http.Configurations;
using Ixdalin.Http.Akka;
using Ixdalin.Http.Akka.Messages.Commands;
using Ixdalin.Http.Akka.Messages.Events;
using CloudConnector.Akka.Messages.Commands;
using CloudConnector.Akka.Messages.Events;
using static Ixdalin.Foundation.ObjectExtensions;

namespace CloudConnector.Akka.Http.Actors
{
    /// <summary>
    /// With the request answer we differ the connection status in:
    /// Not connected      -> ConnectionStatusUpdated::UNKNOWN
    /// Error              -> ConnectionStatusUpdated::CLOUD_CONNECTOR_DOWN
    /// OK 200, Connected  -> ConnectionStatusUpdated::ONLINE
    /// OK 200, !Connected -> ConnectionStatusUpdated::OFFLINE
    /// </summary>
    internal class ConnectionMapActor : ReceiveActor
    {
        public const string NAME = "ConnectionMapActor";
        public const string ENDPOINT = "suiteconnstatus";
        private readonly ILogging _log;
        private readonly CloudConnectorHttpOptions _options;
        /// <summary>
        /// Set by the command and read in PreRestart, so a failure while handling a later message
        /// can still be answered for the right requester.
        /// </summary>
        private Guid _requesterId;
        private IActorRef _sender;

        public ConnectionMapActor(CloudConnectorHttpOptions options)
        {
            _options = options.ThrowIfNull(nameof(options));
            _log = new Logging(NAME, Context.GetLogger<SerilogLoggingAdapter>());
            Become(Ready);
        }

        public static Props CreateProps(CloudConnectorHttpOptions options)
        {
            return Props.Create<ConnectionMapActor>(options);
        }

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

        protected override void PreRestart(Exception cause, object message)
        {
            // Unexpected Error handle 
            var msg = new ConnectionStatusUpdated(_requesterId, ConnectionStatus.UNKNOWN);
            _sender.Tell(msg);
            base.PreRestart(cause, message);
        }

        private void Ready()
        {
            Receive<FetchConnectionStatus>(msg =>
            {
                _requesterId = msg.RequesterId;
                _sender = Sender;

                // The endpoint is resolved relative to the configured Url. A base path ending in a
                // slash, such as a/b/, gives a/b/suiteconnstatus. Without the slash, a/b has its
                // last segment replaced and gives a/suiteconnstatus.
                var endpointUri = new Uri(new Uri(_options.Url), ENDPOINT).ToString();

                var httpRequest = new HttpRequest(msg.RequesterId, HttpRequestType.GET, endpointUri);
                // The request goes back to the sender rather than to an HTTP actor; the sender
                // publishes it and routes the result back here.
                Sender.Tell(httpRequest);
            });

            // Two handlers split results by predicate, IsOk here and IsError below. A result that
            // is neither goes to Unhandled, and no status is sent.
            Receive<HttpRequestExecuted>(msg => msg.Response.IsOk, msg =>
            {
                // Any code other than 200 keeps the default UNKNOWN. For 200, the body is searched
                // as plain text, case-insensitively, for the pair written with no space around the
                // colon. A body with a space after the colon matches neither check and also stays
                // UNKNOWN.
                var response = msg.Response.Ok;

                // Default msg
                var updStatus = new ConnectionStatusUpdated(msg.CorrelationId, ConnectionStatus.UNKNOWN);

                // Answer code is "OK" 200
                if (response.StatusCode.Equals(200))
                {
                    // JSON has {data: {"connected": true}} 
                    if (response.Content.Contains(
                            "\"connected\":true",
                            StringComparison.OrdinalIgnoreCase))
                    {
                        updStatus = new ConnectionStatusUpdated(msg.CorrelationId, ConnectionStatus.ONLINE);

                    }

                    // JSON has {data: {"connected": false}}
                    if (response.Content.Contains(
                            "\"connected\":false",
                            StringComparison.OrdinalIgnoreCase))
                    {
                        // This check runs after the ONLINE one, so a body holding both pairs ends
                        // up OFFLINE.
                        updStatus = new ConnectionStatusUpdated(msg.CorrelationId, ConnectionStatus.OFFLINE);
                    }
                }

                // Sender is the actor that forwarded the result, and that actor stops this worker
                // when it handles the reply.
                Sender.Tell(updStatus);
            });

            Receive<HttpRequestExecuted>(msg => msg.Response.IsError, msg =>
            {
                // Error: Cloud Connector is not available.
                var error = new ConnectionStatusUpdated(msg.CorrelationId, ConnectionStatus.CLOUD_CONNECTOR_DOWN);
                Sender.Tell(error);
            });
        }
    }
}
