/*
 * Fetches this device's remote id over HTTP and reports it as a RemoteInfoMapped event. A
 * MapRemoteInfo command becomes a GET on the remoteinfo endpoint, told back to the command's
 * sender. The HttpRequestExecuted reply is answered to its own sender. A 200 body is read as JSON
 * and its nested remote id extracted. Other ok codes give DATA_UNAVAILABLE and error results give
 * CLOUD_CONNECTOR_DOWN.
 */
using Akka.Actor;
using Akka.Event;
using Ixdalin.CloudConnector.Akka.Extensions;
using Ixdalin.CloudConnector.Akka.Features.RemoteInfo;
using Ixdalin.CloudConnector.Akka.Features.RemoteInfo.Messages.Commands;
using Ixdalin.CloudConnector.Akka.Features.RemoteInfo.Messages.Events;
using Ixdalin.CloudConnector.Akka.Features.RemoteInfo.Payload;
using Ixdalin.CloudConnector.Akka.Http.Configurations;
using Ixdalin.CloudConnector.Akka.Http.ValueObject;
using Ixdalin.Http.Akka;
using Ixdalin.Http.Akka.Extensions;
using Ixdalin.Http.Akka.Messages.Commands;
using Ixdalin.Http.Akka.Messages.Events;
using Newtonsoft.Json;
using System;
using CloudConnectorRemoteData = Ixdalin.CloudConnector.Akka.Features.RemoteInfo.ValueObject.RemoteData;

namespace CloudConnector.Akka.Http.Actors
{
    public class RemoteInfoMapper : ReceiveActor
    {
        public const string Name = nameof(RemoteInfoMapper);
        public const string ENDPOINT = "remoteinfo";

        private readonly ILoggingAdapter _log;
        private readonly CloudConnectorHttpOptions _options;

        #region State
        /// <summary>
        /// Latest requester and correlation id, which only PreRestart reads.
        /// </summary>
        private Guid _requesterId;
        private IActorRef _sender;
        #endregion

        public RemoteInfoMapper(CloudConnectorHttpOptions options)
        {
            ArgumentNullException.ThrowIfNull(options);
            _options = options;
            _log = Context.GetLogger();

            Receive<MapRemoteInfo>(msg =>
            {
                _log.ReceiveMessageInfo(Name, msg, Sender);

                _requesterId = msg.CorrelationId;
                _sender = Sender;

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

                // Any ok status other than 200, such as 404, reports DATA_UNAVAILABLE instead of
                // data.
                var response = new RemoteInfoMapped(msg.CorrelationId, RemoteInfoErrorCode.DATA_UNAVAILABLE);
                if (resp.StatusCode.Equals(200))
                {
                    // Newtonsoft throws on malformed JSON, which ends the handler without a reply;
                    // if the actor is then restarted, PreRestart sends UNKNOWN.
                    var payload = JsonConvert.DeserializeObject<RemoteInfoResponsePayload>(resp.Content);

                    // The null-conditional chain turns a missing Remote_Thing, Attributes or
                    // RemotePortal into a null remote id rather than an exception.
                    response = new RemoteInfoMapped(msg.CorrelationId, new CloudConnectorRemoteData(payload.Remote_Thing?.Attributes?.RemotePortal?.RemoteId));
                }

                Sender.Tell(response);
            });

            Receive<HttpRequestExecuted>(msg => msg.Response.IsError, msg =>
            {
                _log.ReceiveMessageInfo(Name, msg, Sender);

                var response = new RemoteInfoMapped(msg.CorrelationId, RemoteInfoErrorCode.CLOUD_CONNECTOR_DOWN);
                Sender.Tell(response);
            });
        }

        public static Props CreateProps(CloudConnectorHttpOptions options) =>
        Props.Create<RemoteInfoMapper>(options);

        /// <summary>
        /// Tells the latest requester UNKNOWN under the stored correlation id before the restart
        /// replaces this instance.
        /// </summary>
        protected override void PreRestart(Exception cause, object message)
        {
            var response = new RemoteInfoMapped(_requesterId, RemoteInfoErrorCode.UNKNOWN);
            _sender.Tell(response);

            base.PreRestart(cause, message);
        }
    }
}
