/*
 * Unregisters a device by turning an UnregisterDevice command into an HTTP DELETE request, which
 * it sends back to whoever sent the command. It then turns the HttpRequestExecuted reply into a
 * DeviceUnregistered event. A 200 response gives SUCCESS, other status codes are mapped through
 * UnregisterStatus, and an error response gives CLOUD_CONNECTOR_DOWN. The requester id and sender
 * of the last command are kept so that a restart can still report UNKNOWN to them.
 */
using Akka.Actor;
using Akka.Logger.Serilog;
using Ixdalin.Foundation;
using Ixdalin.Foundation.Akka.LogHandler;
using Ixdalin.Http.Akka;
using Ixdalin.Http.Akka.Messages.Commands;
using Ixdalin.Http.Akka.Messages.Events;
using Ixdalin.Http.Akka.ValueObject;
using CloudConnector.Akka.Http.Configurations;
using CloudConnector.Akka.Messages.Commands;
using CloudConnector.Akka.Messages.Events;
using System;

namespace CloudConnector.Akka.Http.Actors
{
    internal class UnregisterMapActor : ReceiveActor
    {
        public const string NAME = nameof(UnregisterMapActor);
        public const string ENDPOINT = "register";

        private readonly ILogging _log;
        private readonly CloudConnectorHttpOptions _options;

        /// <summary>
        /// Set from the most recent UnregisterDevice; PreRestart reads this and _sender to reply.
        /// </summary>
        private Guid _requesterId;
        private IActorRef _sender;

        /// <summary>
        /// Constructor
        /// </summary>
        public UnregisterMapActor(CloudConnectorHttpOptions options)
        {
            _options = options.ThrowIfNull(nameof(options));
            _log = new Logging(NAME, Context.GetLogger<SerilogLoggingAdapter>());

            Become(Ready);
        }

        public static Props CreateProps(CloudConnectorHttpOptions options)
            => Props.Create<UnregisterMapActor>(options);

        #region Lifecycle methods

        protected override void Unhandled(object message)
                => _log.Debug(message.GetType().Name, "Message Unhandle");

        protected override void PreStart()
        {
            _log.Debug("Started.");
            base.PreStart();
        }

        protected override void PostStop()
        {
            _log.Debug("Stopped.");
            base.PostStop();
        }

        /// <summary>
        /// Tell Device Manager unregister fail, and stop / restart actor.
        /// </summary>
        protected override void PreRestart(Exception cause, object message)
        {
            // Reports UNKNOWN to the stored requester before the restart discards this instance's
            // state.
            var evt = new DeviceUnregistered(_requesterId, UnregisterStatus.UNKNOWN);
            _sender.Tell(evt);
            base.PreRestart(cause, message);
        }
        #endregion

        #region Behavior methods

        private void Ready()
        {
            Receive<UnregisterDevice>(msg =>
            {
                _log.Info(nameof(UnregisterDevice), $"Requester: {msg.RequesterId}");
                _requesterId = msg.RequesterId;
                _sender = Sender;

                string url = new Uri(new Uri(_options.Url), ENDPOINT).ToString();
                var htppRequestReq = new HttpRequest(msg.RequesterId, HttpRequestType.DELETE, url);

                // The DELETE request goes back to the command's sender, and this actor then
                // handles the HttpRequestExecuted that arrives.
                Sender.Tell(htppRequestReq);
            });
            // A response that is neither IsOk nor IsError matches no handler and only reaches the
            // Unhandled debug log.
            Receive<HttpRequestExecuted>(msg => msg.Response.IsOk, msg =>
             {
                 _log.Info(nameof(HttpRequestExecuted), "Http request executed success");
                 HttpResponse httpResponse = msg.Response.Ok;
                 var evt = new DeviceUnregistered(msg.CorrelationId, UnregisterStatus.SUCCESS);
                 // Only exactly 200 counts as success; for example, a 204 goes through
                 // GetUnregisterStatus with its content.
                 if (!httpResponse.StatusCode.Equals(200))
                 {
                     var status = UnregisterStatus.GetUnregisterStatus(httpResponse.StatusCode, httpResponse.Content);
                     _log.Warning(nameof(HttpRequestExecuted), "Http request fail to execute - " + status.Name);
                     evt = new DeviceUnregistered(msg.CorrelationId, status);
                 }
                 // Replies to the sender of HttpRequestExecuted, not to the stored _sender.
                 Sender.Tell(evt);
             });
            Receive<HttpRequestExecuted>(msg => msg.Response.IsError, msg =>
              {
                  _log.Warning(nameof(HttpRequestExecuted), "Http request fail to execute");
                  var evt = new DeviceUnregistered(msg.CorrelationId, UnregisterStatus.CLOUD_CONNECTOR_DOWN);
                  Sender.Tell(evt);
              });
        }

        #endregion
    }
}
