/*
 * Collects a user's companies from a remote portal through a chain of behaviours switched with
 * Become. In Ready, a CollectUserCompanies builds a Basic auth header into _headers. If no portal
 * URL is configured, the actor first asks for the cloud connector's remoteinfo to learn the portal
 * URL. Otherwise it goes straight to a child validator. After validation it requests
 * user/companies with the stored header and maps the JSON array into CompanyDetails. HTTP calls
 * are not made here: the actor tells an HttpRequest to its Sender and expects an
 * HttpRequestExecuted back. Each failing stage replies with a CollectedUserCompanies that carries
 * a status instead of companies.
 */
using System.Text;
using Akka.Actor;
using Akka.Event;
using Ixdalin.Http.Akka;
using Ixdalin.Http.Akka.Extensions;
using Ixdalin.Http.Akka.Messages.Commands;
using Ixdalin.Http.Akka.Messages.Events;
using Ixdalin.Http.Akka.ValueObject;
using Ixdalin.RemotePortal.Akka.Actors;
using Ixdalin.RemotePortal.Akka.DTO;
using Ixdalin.RemotePortal.Akka.Extensions;
using Ixdalin.Foundation.Collections.Generic;
using Ixdalin.RemotePortal.Akka.Http.Configurations;
using Ixdalin.RemotePortal.Akka.Http.Payloads;
using Ixdalin.RemotePortal.Akka.Messages.Commands;
using Ixdalin.RemotePortal.Akka.Messages.Events;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Ixdalin.RemotePortal.Akka.Http.Actors
{
    public class UserCompaniesMapper : ReceiveActor
    {
        public const string Name = nameof(UserCompaniesMapper);
        public const string REMOTE_PORTAL_ENDPOINT = "user/companies";
        public const string CLOUD_CONNECTOR_ENDPOINT = "remoteinfo";

        private readonly ILoggingAdapter _log;
        private readonly RemotePortalHttpOptions _options;
        private Guid _requesterId;
        /// <summary>
        /// Filled in Ready and read only in WaitingForUrlValidation, so the credentials reach the
        /// companies request only if the chain starts in Ready.
        /// </summary>
        private IDictionary<string, string> _headers;

        public UserCompaniesMapper(RemotePortalHttpOptions options)
        {
            ArgumentNullException.ThrowIfNull(options);

            _options = options;

            _log = Context.GetLogger();

            Become(Ready);
        }

        public static Props CreateProps(RemotePortalHttpOptions options) => Props.Create(() => new UserCompaniesMapper(options));

        /// <summary>
        /// Adds a (predicate, handler) overload so the behaviours can pass the filter by the
        /// argument name predicate; calls giving only handler resolve to the base overload.
        /// </summary>
        private new void Receive<T>(Predicate<T> predicate, Action<T> handler) => base.Receive(predicate, handler);

        /// <summary>
        /// If the failing message was a request or an HTTP result, the sender still gets an UNKNOWN
        /// reply instead of waiting forever; other messages, such as a validation result, get no
        /// reply. After restart the constructor runs again, so the actor is back in Ready.
        /// </summary>
        protected override void PreRestart(Exception reason, object message)
        {
            switch (message)
            {
                case CollectUserCompanies msg:
                    CollectedUserCompanies collectedResult = new(msg.CorrelationId, GetCompaniesStatus.UNKNOWN);
                    Sender.Tell(collectedResult);
                    break;
                case HttpRequestExecuted msg:
                    var collectedHttpResult = new CollectedUserCompanies(msg.CorrelationId, GetCompaniesStatus.UNKNOWN);
                    Sender.Tell(collectedHttpResult);
                    break;
            }

            // Akka's default PreRestart also stops the children, including any running URL
            // validator.
            base.PreRestart(reason, message);
        }

        private void Ready()
        {
            // Akka tries handlers in registration order, so this filtered handler must come before
            // the unfiltered one below, which catches every other CollectUserCompanies.
            Receive(
                predicate: (CollectUserCompanies _) => string.IsNullOrWhiteSpace(_options.Url),
                handler: (CollectUserCompanies msg) =>
                {
                    _log.ReceiveMessageInfo(Name, msg, Sender);

                    _requesterId = msg.CorrelationId;

                    var idAndSecret = $"{msg.Data.Username}:{msg.Data.Password}";
                    // Basic credentials are "user:password" as UTF-8, Base64 encoded; "a:b"
                    // becomes "YTpi".
                    var idAndSecretEncoded = System.Convert.ToBase64String(Encoding.UTF8.GetBytes(idAndSecret));

                    _headers = new Dictionary<string, string>
                    {
                        { "Authorization", "Basic " + idAndSecretEncoded }
                    };

                    // The HttpRequestExecuted that answers the request below is handled by
                    // CollectingRemotePortalURL.
                    Become(CollectingRemotePortalURL);

                    var remoteInfoURL = new Uri(new Uri(_options.CloudConnectorUrl), CLOUD_CONNECTOR_ENDPOINT).ToString();

                    var request = new HttpRequest(msg.CorrelationId, HttpRequestType.GET, remoteInfoURL);

                    Sender.Tell(request);
                });

            // Used when a portal URL is configured, so the cloud connector lookup is skipped.
            Receive(
                handler: (CollectUserCompanies msg) =>
                {
                    var idAndSecret = $"{msg.Data.Username}:{msg.Data.Password}";
                    var idAndSecretEncoded = System.Convert.ToBase64String(Encoding.UTF8.GetBytes(idAndSecret));

                    _headers = new Dictionary<string, string>
                    {
                        { "Authorization", "Basic " + idAndSecretEncoded }
                    };

                    Become(WaitingForUrlValidation);

                    // Forward keeps the original requester as the Sender the validator sees.
                    Context.ActorOf(RemotePortalUrlValidator.CreateProps(), "RemotePortalUrlValidator")
                    .Forward(new ValidateRemotePortalUrl(msg.CorrelationId, _options.Url));
                });
        }

        private void CollectingRemotePortalURL()
        {
            // A transport error ends the flow with UNKNOWN; the behaviour is not changed.
            Receive(
                predicate: (HttpRequestExecuted msg) => msg.Response.IsError,
                handler: (HttpRequestExecuted msg) =>
                {
                    _log.Debug("CollectingRemotePortalURL");
                    _log.ReceiveMessageInfo(Name, msg, Sender);

                    CollectedUserCompanies result = new(msg.CorrelationId, GetCompaniesStatus.UNKNOWN);

                    Sender.Tell(result);
                });

            Receive(
                predicate: (HttpRequestExecuted msg) => msg.Response.IsOk,
                handler: (HttpRequestExecuted msg) =>
                {
                    _log.Debug("CollectingRemotePortalURL");
                    _log.ReceiveMessageInfo(Name, msg, Sender);

                    _requesterId = msg.CorrelationId;

                    HttpResponse response = msg.Response.Ok;

                    // Only status 200 goes on; any other code, even a success code, ends with
                    // UNKNOWN, unlike CollectingCompanies, which maps the code to a status.
                    if (!response.StatusCode.Equals(200))
                    {
                        CollectedUserCompanies result = new(msg.CorrelationId, GetCompaniesStatus.UNKNOWN);
                        Sender.Tell(result);
                        return;
                    }

                    _log.Debug($"Response: {response.Content}");

                    // The portal URL taken from the connector's reply is validated just like a
                    // configured one.
                    RemoteInfoPayload payload = JsonConvert.DeserializeObject<RemoteInfoPayload>(response.Content);

                    Become(WaitingForUrlValidation);

                    Context.ActorOf(RemotePortalUrlValidator.CreateProps(), "RemotePortalUrlValidator")
                    .Forward(new ValidateRemotePortalUrl(msg.CorrelationId, payload.Remote_Portal_Url));
                });
        }

        private void CollectingCompanies()
        {
            Receive(
                predicate: (HttpRequestExecuted msg) => msg.Response.IsError,
                handler: (HttpRequestExecuted msg) =>
                {
                    _log.Debug("CollectingCompanies");
                    _log.ReceiveMessageInfo(Name, msg, Sender);

                    CollectedUserCompanies result = new(msg.CorrelationId, GetCompaniesStatus.UNKNOWN);

                    Sender.Tell(result);
                });

            Receive(
                predicate: (HttpRequestExecuted msg) => msg.Response.IsOk,
                handler: (HttpRequestExecuted msg) =>
                {
                    _log.Debug("CollectingCompanies");
                    _log.ReceiveMessageInfo(Name, msg, Sender);

                    HttpResponse response = msg.Response.Ok;

                    // The status code is mapped to a GetCompaniesStatus; on failure that status,
                    // not UNKNOWN, goes back to the sender.
                    GetCompaniesStatus status = GetCompaniesStatus.GetGetCompaniesStatus(response.StatusCode);

                    if (!status.Success)
                    {
                        _log.Warning($"Http request fail to execute - {response.StatusCode}");

                        CollectedUserCompanies failedResult = new(msg.CorrelationId, status);

                        Sender.Tell(failedResult);
                        return;
                    }

                    _log.Debug($"Response: {response.Content}");

                    // The body must be a top-level JSON array; each element is read as a
                    // CompanyPayload and turned into one CompanyDetails.
                    JArray array = JArray.Parse(response.Content);

                    List<CompanyDetails> companies = new();

                    array.ForEach(item =>
                    {
                        CompanyPayload company = item.ToObject<CompanyPayload>();
                        companies.Add(new(company?.RemoteId, company?.Name, company?.Role, company.Verified));
                    });

                    // On success the reply carries a read-only list, which is empty when the array
                    // is empty.
                    CollectedUserCompanies result = new(msg.CorrelationId, companies.AsReadOnly());
                    Sender.Tell(result);
                });
        }

        private void WaitingForUrlValidation()
        {
            Receive(
                predicate: (ValidatedRemotePortalUrl msg) => msg.Outcome.IsOk,
                handler: (ValidatedRemotePortalUrl msg) =>
                {
                    _log.ReceiveMessageInfo(Name, msg, Sender);

                    var url = new Uri(new Uri(msg.Outcome.Ok), REMOTE_PORTAL_ENDPOINT).ToString();

                    Become(CollectingCompanies);

                    // The Authorization header built in Ready goes along only on this request, not
                    // on the remoteinfo call.
                    var request = new HttpRequest(
                        correlationId: msg.CorrelationId
                        , request: HttpRequestType.GET
                        , url: url
                        , headers: _headers.AsReadOnly()
                    );

                    Sender.Tell(request);
                });

            Receive(
                predicate: (ValidatedRemotePortalUrl msg) => msg.Outcome.IsError,
                handler: (ValidatedRemotePortalUrl msg) =>
                {
                    _log.ReceiveMessageInfo(Name, msg, Sender);

                    // A rejected URL, whether configured or taken from the connector, ends the
                    // flow with INVALID_URL.
                    CollectedUserCompanies result = new(msg.CorrelationId, GetCompaniesStatus.INVALID_URL);

                    Sender.Tell(result);
                });
        }
    }
}
