/*
 * Runs one device-certificate request as a three-step state machine. Ready takes
 * CreateDeviceCertificate, builds a Basic auth header and asks the sender to GET the certificate
 * endpoint. GettingCertificate reports EXISTS on a 200 and otherwise posts a create request.
 * CreatingCertificate stays put on 202 and maps any other reply to a CertificateStatus. Ready
 * stores the requester, correlation id, headers and company remote id in fields, which the later
 * behaviors and PreRestart read. Each HttpRequest goes back to the current sender, which answers
 * with HttpRequestExecuted.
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
using Ixdalin.Http.Akka.ValueObject;
using Newtonsoft.Json;

namespace CloudConnector.Akka.Http.Actors;

public class CertificateMapper : ReceiveActor
{
    public const string Name = nameof(CertificateMapper);

    public const string ENDPOINT_CERTIFICATE = "certificate";
    public const string ENDPOINT_CERTIFICATE_CREATE = "certificate/create";
    private readonly ILoggingAdapter _log;
    private readonly CloudConnectorHttpOptions _options;

    /// <summary>
    /// Requester and correlation id of the current request, kept so PreRestart can still reply
    /// after a crash mid-flow.
    /// </summary>
    private Guid _requesterId;
    private IActorRef _sender;

    private IDictionary<string, string> _headers;

    private string _remoteId;

    public CertificateMapper(CloudConnectorHttpOptions options)
    {
        ArgumentNullException.ThrowIfNull(options, nameof(options));

        _options = options;
        _log = Context.GetLogger();
        Become(Ready);
    }

    public static Props CreateProps(CloudConnectorHttpOptions options)
    {
        return Props.Create<CertificateMapper>(options);
    }
    /// <summary>
    /// Before a restart the stored requester gets UNKNOWN under the stored correlation id, so it is
    /// not left waiting on state that the restart throws away.
    /// </summary>
    protected override void PreRestart(Exception cause, object message)
    {
        DeviceCertificateCreated msg = new DeviceCertificateCreated(_requesterId, CertificateStatus.UNKNOWN);

        _sender.Tell(msg);

        base.PreRestart(cause, message);
    }

    #region Behaviors

    private void Ready()
    {
        Receive<CreateDeviceCertificate>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);

            _requesterId = msg.CorrelationId;
            _sender = Sender;
            _remoteId = msg.Data.CompanyRemoteId;

            // Example: user "user" and password "pass" give "user:pass", encoded as
            // "dXNlcjpwYXNz", so the header value becomes "Basic dXNlcjpwYXNz".
            string credentials = $"{msg.Data.Username}:{msg.Data.Password}";
            string base64Credentials = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(credentials));

            _headers = new Dictionary<string, string>
            {
                { "Authorization", $"Basic {base64Credentials}" }
            };
            var url = new Uri(new Uri(_options.Url), ENDPOINT_CERTIFICATE).ToString();

            // The behavior switches before the request is sent, so the HttpRequestExecuted reply
            // is handled by GettingCertificate.
            Become(GettingCertificate);

            HttpRequest request = new HttpRequest(msg.CorrelationId, HttpRequestType.GET, url);

            Sender.Tell(request);
        });
    }

    private void GettingCertificate()
    {
        // Handlers are guarded by IsError and IsOk, and a reply matching neither goes unhandled.
        // An error on the lookup is treated like a missing certificate and leads to creation.
        Receive<HttpRequestExecuted>(msg => msg.Response.IsError, msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);

            var url = new Uri(new Uri(_options.Url), ENDPOINT_CERTIFICATE_CREATE).ToString();

            var payload = JsonConvert.SerializeObject(new CreateCertificatePayload(_options.CertificateCallbackUrl,
                _remoteId));

            Become(CreatingCertificate);

            HttpRequest request = new HttpRequest(msg.CorrelationId, HttpRequestType.POST, url, payload, _headers.AsReadOnly());

            Sender.Tell(request);
        });

        Receive<HttpRequestExecuted>(msg => msg.Response.IsOk, msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);

            // Only 200 counts as an existing certificate; any other success code, such as 204,
            // goes on to the create POST.
            if (msg.Response.Ok.StatusCode.Equals(200))
            {
                var responseOk = new DeviceCertificateCreated(msg.CorrelationId, CertificateStatus.EXISTS);

                Sender.Tell(responseOk);

                return;
            }

            var url = new Uri(new Uri(_options.Url), ENDPOINT_CERTIFICATE_CREATE).ToString();

            var payload = JsonConvert.SerializeObject(new CreateCertificatePayload(_options.CertificateCallbackUrl,
                _remoteId));

            Become(CreatingCertificate);

            HttpRequest request = new HttpRequest(msg.CorrelationId, HttpRequestType.POST, url, payload, _headers.AsReadOnly());

            Sender.Tell(request);
        });


    }

    private void CreatingCertificate()
    {
        // A failed create POST reports UNKNOWN to the sender and leaves the behavior unchanged.
        Receive<HttpRequestExecuted>(msg => msg.Response.IsError, msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);

            DeviceCertificateCreated response = new DeviceCertificateCreated(msg.CorrelationId, CertificateStatus.UNKNOWN);
            
            Sender.Tell(response);
        });

        Receive<HttpRequestExecuted>(msg => msg.Response.IsOk, msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);

            var response = msg.Response.Ok;

            if (response.StatusCode.Equals(202))
            {
                return; //keeps behavior and wait for callback
            }

            // Any success code other than 202 is turned into a status here and returned under the
            // request's correlation id.
            var certificateStatus = CertificateStatus.GetCertificateStatus(response.StatusCode);

            _log.Debug($"Mapping Status | StatusCode: {response.StatusCode} => MappedCode: {certificateStatus.Value}");

            _log.Warning("Http request fail to execute");

            var produceResponse = new DeviceCertificateCreated(msg.CorrelationId, certificateStatus);

            Sender.Tell(produceResponse);
        });
    }



    #endregion


}
