/*
 * Runs a batch of HTTP requests one at a time for a single caller and replies with the collected
 * results. A HttpRequestSequence received while Ready is queued; the actor then switches to
 * Executing and sends itself the first request. Each handled request sends itself the next one, so
 * requests run strictly in order. Responses and errors build up in a shared list that is cleared
 * for each new sequence. Once the queue is empty, that list goes back in an
 * HttpRequestSequenceExecuted and the actor returns to Ready. Request URLs and bodies come from
 * IHttpService, and clients come from IHttpClientFactory.
 */
using Akka.Actor;
using Akka.Event;
using Ixdalin.Foundation;
using Ixdalin.Foundation.Collections.Generic;
using DMS.Akka.Messages.Commands;
using DMS.Akka.Messages.Events;
using DMS.Akka.Services.Interfaces;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace DMS.Akka.Actors;

public sealed class HttpActor: ReceiveActor
{
    public static string Name => "HttpActor";
    private readonly ILoggingAdapter _log = Context.GetLogger();

    private readonly IHttpService _httpService;
    private readonly IHttpClientFactory _httpClientFactory;
    /// <summary>
    /// Results for the current sequence, in the order the requests ran; one entry is added per
    /// executed request.
    /// </summary>
    private readonly IList<Result<HttpResponse, HttpError>> _responses;
    /// <summary>
    /// Requests still waiting to run; the one in flight has already been dequeued.
    /// </summary>
    private readonly Queue<HttpRequest> _requests;
    private readonly Guid _id;
    /// <summary>
    /// Requester id of the current sequence, echoed back in every completion message.
    /// </summary>
    private Guid _requestId;
    private HttpClient? _client;
    /// <summary>
    /// Reply target captured when a sequence starts, because Sender is Self while the actor handles
    /// the requests it sent to itself.
    /// </summary>
    private IActorRef _sender;

    public HttpActor(IHttpService httpService, IHttpClientFactory httpClientFactory)
    {
        _httpClientFactory = httpClientFactory;
        _httpService = httpService;
        _responses = new List<Result<HttpResponse, HttpError>>();
        _requests = new Queue<HttpRequest>();
        _id = Guid.NewGuid();
        // Starts in Ready, so only sequence messages are accepted until one arrives.
        Become(Ready);
    }

    public static Props CreateProps(IHttpService httpService, IHttpClientFactory httpClientFactory)
    {
        return Props.Create<HttpActor>(httpService, httpClientFactory);
    }

    /// <summary>
    /// Messages with no handler in the current behavior, such as a new sequence arriving while
    /// Executing, are only logged at debug level; the base handling is not called.
    /// </summary>
    protected override void Unhandled(object message)
    {
        _log.Debug("Message Unhandled: " + message.GetType().Name);
    }

    protected override void PreStart()
    {
        base.PreStart();
        _log.Info($"started: {_id}");
    }

    protected override void PostStop()
    {
        base.PostStop();
        _log.Info($"stopped: {_id}");
    }

    private void Ready()
    {
        Receive<HttpRequestSequence>(msg =>
        {
            _sender = Sender;
            _requestId = msg.RequesterId;
            // Results from a previous sequence are dropped before the new batch starts.
            _responses.Clear();
            msg.Messages.ForEach(request => { _requests.Enqueue(request); });
            Become(Executing);
            // Dequeue throws on an empty queue, so a sequence must contain at least one request.
            HttpRequest nextRequest = _requests.Dequeue();
            Self.Tell(nextRequest);
        });
    }

    private void Executing()
    {
        // ReceiveAsync holds back further messages until the awaited request completes, so the
        // next request starts only after this result is recorded.
        ReceiveAsync<HttpRequest>(async msg =>
        {
            await ExecuteHttpRequest(_sender, msg);

            // Example: with three requests, one is dequeued in Ready and one after each of the
            // first two runs; after the third the queue is empty and the results are reported.
            if (_requests.Count == 0)
            {
                _sender.Tell(new HttpRequestSequenceExecuted(_requestId, _responses));
                Become(Ready);
            }
            else
            {
                HttpRequest nextRequest = _requests.Dequeue();
                Self.Tell(nextRequest);
            }
        });
    }

    /// <summary>
    /// Builds one HttpRequestMessage from the request and sends it, then appends an Ok result
    /// holding the status code and body text. Transport failures are reported through
    /// HandleExceptionError and rethrown.
    /// </summary>
    private async Task ExecuteHttpRequest(IActorRef SequenceSender, HttpRequest message)
    {
        _client = _httpClientFactory.CreateClient();
        HttpRequestMessage requestMessage = new HttpRequestMessage()
        {
            Method = new HttpMethod(message.Request.Name),
            RequestUri = new Uri(_httpService.BuildFinalURL(message), UriKind.RelativeOrAbsolute),
        };

        // POST and PUT carry a body built by IHttpService and ask for JSON; GET only asks for
        // JSON; DELETE adds neither.
        switch (message.Request.Name)
        {
            case "POST":
                requestMessage.Content = _httpService.BuildRequestContent(message.Body);
                requestMessage.Headers.Accept.Add(System.Net.Http.Headers.MediaTypeWithQualityHeaderValue.Parse("application/json"));
                break;

            case "PUT":
                requestMessage.Content = _httpService.BuildRequestContent(message.Body);
                requestMessage.Headers.Accept.Add(System.Net.Http.Headers.MediaTypeWithQualityHeaderValue.Parse("application/json"));
                break;

            case "GET":
                requestMessage.Headers.Accept.Add(System.Net.Http.Headers.MediaTypeWithQualityHeaderValue.Parse("application/json"));
                break;

            case "DELETE":
                break;

            // Any other method name logs a warning and records an error result for this request.
            default:
                string message2 = $"http request {message} is not supported?";
                _log.Warning(message2);
                var exception = new Exception(message2);
                var httpError = new HttpError(message.RequesterId, message.Request, exception);
                _responses.Add(Result.Error<HttpResponse, HttpError>(httpError));
                break;
        }

        HttpResponseMessage response;
        // see https://learn.microsoft.com/en-us/dotnet/api/system.net.http.httprequestexception?view=net-8.0 why this Http error happens
        try
        {
            // ResponseHeadersRead returns as soon as headers arrive; the body is read below.
            response = await _client.SendAsync(requestMessage, HttpCompletionOption.ResponseHeadersRead, CancellationToken.None);
        }
        catch (HttpRequestException ex)
        {
            _log.Warning("Http API Down - " + (ex.InnerException?.Message ?? ex.Message));
            // Sends the results so far, including this error, to the sequence sender before the
            // exception is rethrown.
            HandleExceptionError(SequenceSender, message, ex);
            throw;
        }
        catch (Exception ex)
        {
            _log.Warning("UNKNOWN - " + ex.Message);
            HandleExceptionError(SequenceSender, message, ex);
            throw;
        }
        // Any status code, including 4xx and 5xx, produces an Ok result here.
        var responseStatus = (int)response.StatusCode;
        var responseStr = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
        var httpResponse = new HttpResponse(message.RequesterId, message.Request, responseStatus, responseStr);
        _responses.Add(Result.Ok<HttpResponse, HttpError>(httpResponse));

        var builder = new System.Text.StringBuilder();
        builder.Append($"StatusCode: {responseStatus}, ")
                .Append(message.ToString());
        _log.Info(builder.ToString());
    }

    /// <summary>
    /// Adds an error result for the request and sends all accumulated results, tagged with the
    /// current requester id, to the given sender.
    /// </summary>
    private void HandleExceptionError(IActorRef SequenceSender, HttpRequest request, Exception ex)
    {
        var httpError = new HttpError(request.RequesterId, request.Request, ex);
        _responses.Add(Result.Error<HttpResponse, HttpError>(httpError));
        SequenceSender.Tell(new HttpRequestSequenceExecuted(_requestId, _responses));
    }
}
