namespace Ixdalin.Http.Akka.Actors;

using global::Akka.Actor;
using global::Akka.Event;
using global::Akka.Util.Internal;
using Ixdalin.Http.Akka.Extensions;
using Ixdalin.Http.Akka.Messages.Commands;
using Ixdalin.Http.Akka.Messages.Events;
using Ixdalin.Http.Akka.Services.Contract;
using Ixdalin.Http.Akka.ValueObject;
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;

/// <summary>
/// <see cref="HttpActor"/> a unit worker which handle one request per share and dies.
/// </summary>
public class HttpActor : ReceiveActor
{
    #region members

    /// <summary>
    /// Const for <see cref="HttpActor"/> name.
    /// </summary>
    public const string Name = nameof(HttpActor);

    /// <summary>
    /// Instance of <see cref="ILoggingAdapter"/>.
    /// </summary>
    private readonly ILoggingAdapter _log;

    /// <summary>
    /// Instance of <see cref="IHttpClientFactory"/>.
    /// </summary>
    private readonly IHttpClientFactory _httpClientFactory;

    /// <summary>
    /// Instance of <see cref="IHttpService"/>.
    /// </summary>
    private readonly IHttpService _httpService;

    //The next members are set up every time this actor is executed under request
    private HttpClient? _client;
    private Guid _correlationId;
    private HttpRequestType _requestType;
    private IActorRef _sender = null!;
    private int _statusCode;

    #endregion

    #region ctor

    /// <summary>
    /// Initializes a new instance of the <see cref="HttpActor"/> class.
    /// </summary>
    /// <param name="httpClientFactory">Instance of <see cref="IHttpClientFactory"/>.</param>
    /// <param name="httpService">Instance of <see cref="IHttpService"/>.</param>
    public HttpActor(
        IHttpClientFactory httpClientFactory,
        IHttpService httpService)
    {
        ArgumentNullException.ThrowIfNull(httpClientFactory, nameof(httpClientFactory));
        ArgumentNullException.ThrowIfNull(httpService, nameof(httpService));

        _httpClientFactory = httpClientFactory;
        _httpService = httpService;
        _log = Context.GetLogger();

        Become(Ready);
    }

    #endregion

    #region methods

    /// <summary>
    /// Create the actor <see cref="Props"/>.
    /// </summary>
    /// <param name="httpClientFactory">Instance of <see cref="IHttpClientFactory"/>.</param>
    /// <param name="httpService">Instance of <see cref="IHttpService"/>.</param>
    /// <returns>A new instance of <see cref="Props"/>.</returns>
    public static Props CreateProps(
        IHttpClientFactory httpClientFactory,
        IHttpService httpService)
    {
        return Props.Create<HttpActor>(
                httpClientFactory,
                httpService);
    }

    /// <summary>
    /// Prerestart.
    /// </summary>
    /// <param name="cause"><see cref="Exception"/>.</param>
    /// <param name="message">Original message.</param>
    protected override void PreRestart(Exception cause, object? message)
    {
        // Reports the crash to the requester captured in Ready, so a throw inside a handler still
        // produces an executed event carrying the exception.
        var result = new HttpRequestExecuted(_correlationId, _requestType, cause);

        _sender.Tell(result);

        base.PreRestart(cause, message);
    }

    /// <summary>
    /// HTTP Request construction, plus executing HTTP Request.
    /// </summary>
    private void Ready()
    {
        Receive<HttpRequest>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);

            //Preserve for the case of PreRestart
            _correlationId = msg.CorrelationId;
            _requestType = msg.Request;
            _sender = Sender;

            // The state changes before the call starts. Executing has no HttpRequest handler, so
            // another request arriving mid-call goes unhandled.
            Become(Executing);

            ExecuteHttpRequest(msg);
        });
    }

    /// <summary>
    /// Waiting for HTTP Response Message.
    /// </summary>
    private void Executing()
    {
        Receive<HttpResponseMessage>(msg =>
        {
            _log.Info("Executed - {StatusCode}", msg.StatusCode);

            // The status code is kept because MappingResponse only receives the body string, not
            // the response message.
            _statusCode = (int)msg.StatusCode;

            // The state switches before the async read is piped, so the resulting string or
            // failure is handled by MappingResponse.
            Become(MappingResponse);

            //Caution: msg.Content should be used before msg.EnsureSuccessStatusCode();
            _ = msg.Content.ReadAsStringAsync().PipeTo(
                Self,
                Self,
                content => content,
                exception => new Status.Failure(exception));
        });
        Receive<Status.Failure>(msg =>
        {
            _log.Info("Something went wrong executing http request - {Cause}", msg.Cause);

            var result = new HttpRequestExecuted(_correlationId, _requestType, msg.Cause);

            _sender.Tell(result);

            Become(Ready);
        });
    }

    /// <summary>
    /// Response object translation/serialization considering the object type.
    /// </summary>
    private void MappingResponse()
    {
        // The status code is not checked here, so non-success codes still travel as an
        // HttpResponse with their body.
        Receive<string>(msg =>
        {
            _log.Info("Response processed");

            var response = new HttpResponse(_statusCode, msg);
            var result = new HttpRequestExecuted(_correlationId, _requestType, response);

            _sender.Tell(result);

            Become(Ready);
        });
        Receive<Status.Failure>(msg =>
        {
            _log.Info("Something went wrong executing http request - {Cause}", msg.Cause);

            var result = new HttpRequestExecuted(_correlationId, _requestType, msg.Cause);

            _sender.Tell(result);

            Become(Ready);
        });
    }

    /// <summary>
    /// Execute <see cref="HttpClient"/> based on incoming request.
    /// </summary>
    /// <param name="msg">Incoming <see cref="HttpRequest"/>.</param>
    private void ExecuteHttpRequest(HttpRequest msg)
    {
        // A client is taken from the factory for every request.
        _client = _httpClientFactory.CreateClient();

        var request = new HttpRequestMessage
        {
            Method = new HttpMethod(msg.Request.Name),
            RequestUri = new Uri(_httpService.BuildURLWithParameters(msg), UriKind.RelativeOrAbsolute),
        };

        // Null or empty header collections skip header copying.
        if (msg.Headers is not null && msg.Headers.Any())
        {
            // Content headers such as Content-Type are not accepted by request.Headers and throw,
            // which ends in PreRestart reporting the exception.
            msg.Headers.ForEach(kvp => request.Headers.Add(kvp.Key, kvp.Value));
        }

        // This matches on the method name, so msg.Request.Name must equal an HttpRequestType
        // member name exactly, for example "POST".
        switch (msg.Request.Name)
        {
            case nameof(HttpRequestType.POST):
            case nameof(HttpRequestType.PUT):
                // Body is assumed non-null for POST and PUT.
                request.Content = _httpService.BuildRequestContent(msg.Body!);
                request.Headers.Accept.Add(MediaTypeWithQualityHeaderValue.Parse("application/json"));
                break;
            case nameof(HttpRequestType.GET):
                request.Headers.Accept.Add(MediaTypeWithQualityHeaderValue.Parse("application/json"));
                break;
            case nameof(HttpRequestType.DELETE):
                break;
            default:
                // Unsupported methods are answered at once, without any network call.
                var error = $"http request {msg} is not supported?";

                _log.Error(error);

                var result = new HttpRequestExecuted(msg.CorrelationId, msg.Request, new Exception(error));

                Sender.Tell(result);

                return;
        }

        // ResponseHeadersRead completes once the headers arrive, and the body is read afterwards
        // in Executing. A failed send is piped back as Status.Failure, and no cancellation is
        // applied.
        _ = _client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, CancellationToken.None).PipeTo(
            Self,
            Self,
            result => result,
            exception => new Status.Failure(exception));
    }

    #endregion
}
