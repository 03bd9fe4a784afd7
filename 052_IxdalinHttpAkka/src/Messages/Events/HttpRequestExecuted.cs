/*
 * Reports the outcome of one HTTP request as a Result holding either an HttpResponse or an
 * Exception, together with the verb and the correlation id it answers. The two shorter
 * constructors wrap a response as Ok or an exception as Error and pass it on to the main
 * constructor.
 */
using Ixdalin.Foundation;
using Ixdalin.Http.Akka.Messages.Contract;
using Ixdalin.Http.Akka.ValueObject;
using System;

namespace Ixdalin.Http.Akka.Messages.Events;

public record HttpRequestExecuted : MessageIdentifiable<Guid>
{
    public HttpRequestExecuted(Guid correlationId, HttpRequestType request, Result<HttpResponse, Exception> response) : base(correlationId)
    {
        ArgumentNullException.ThrowIfNull(request, nameof(request));
        // The verb and the result wrapper must both be present; the value held inside the result
        // is not checked here.
        ArgumentNullException.ThrowIfNull(response, nameof(response));

        Request = request;
        Response = response;
    }

    public HttpRequestExecuted(Guid correlationId, HttpRequestType request, HttpResponse response)
        : this(correlationId, request, Result.Ok<HttpResponse>(response)) { }

    public HttpRequestExecuted(Guid correlationId, HttpRequestType request, Exception exception)
        : this(correlationId, request, Result.Error<HttpResponse, Exception>(exception)) { }

    public HttpRequestType Request { get; }
    public Result<HttpResponse, Exception> Response { get; }

    public static readonly Type TOPIC = typeof(HttpRequestExecuted);
}
