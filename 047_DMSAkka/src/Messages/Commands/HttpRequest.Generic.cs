/*
 * A generic HTTP request message that holds a requester id, a request kind, a URL, an optional
 * body and optional parameters.
 */
using System;
using System.Diagnostics.CodeAnalysis;

using Ixdalin.Foundation;

namespace DMS.Akka.Messages.Commands;

[Serializable]
public class HttpRequest<TId, TRequest, TURL, TBody, TParameters> : IEquatable<HttpRequest<TId, TRequest, TURL, TBody
    , TParameters>>
{
    public HttpRequest(TId requesterId, TRequest request, TURL url, TBody body, TParameters parameters)
    {
        RequesterId = requesterId.ThrowIfNull(nameof(requesterId));
        Request = request.ThrowIfNull(nameof(request));
        // The requester, request and URL pass through ThrowIfNull. The body and parameters are
        // stored as given and may be null.
        URL = url.ThrowIfNull(nameof(url));

        Body = body;
        Parameters = parameters;
    }

    public TId RequesterId { get; }
    public TRequest Request { get; }
    public TURL URL { get; }
    public TBody Body { get; }
    public TParameters Parameters { get; }

    public override bool Equals(object obj) => Equals(obj as HttpRequest<TId, TRequest, TURL, TBody, TParameters>);

    /// <summary>
    /// Equality and GetHashCode use only the requester, request and URL, so two requests that
    /// differ only in body or parameters compare equal.
    /// </summary>
    public bool Equals([AllowNull] HttpRequest<TId, TRequest, TURL, TBody, TParameters> other) =>
        other != null && RequesterId.Equals(other.RequesterId) && Request.Equals(other.Request) &&
        URL.Equals(other.URL);

    public override int GetHashCode() => HashCode.Combine(RequesterId, Request, URL);

    public override string ToString() => $"Requester Id: {RequesterId}, Request: {Request}, URL: {URL}";
}
