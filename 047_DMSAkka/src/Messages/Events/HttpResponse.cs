using Ixdalin.Foundation;
using System.Diagnostics.CodeAnalysis;
using DMS.Akka.Messages.Commands;

namespace DMS.Akka.Messages.Events;

/// <summary>
/// An http response.
/// </summary>
/// <remarks>
/// Records are preferred but domain requires inheritance.
/// </remarks>
/// <param name="requesterId">The requester Id.</param>
/// <param name="request">The request.</param>
/// <param name="responseCode">The response code.</param>
/// <param name="response">The response.</param>
public sealed class HttpResponse : HttpResponse<Guid, HttpRequestType, int, string>
{
    /// <summary>
    /// Initializes a new instance of the <see cref="HttpResponse"/> class.
    /// </summary>
    /// <param name="requesterId">The requester Id.</param>
    /// <param name="request">The request.</param>
    /// <param name="responseCode">The response code.</param>
    /// <param name="response">The response.</param>
    public HttpResponse(Guid requesterId, HttpRequestType request, int responseCode, string response)
        : base(requesterId, request, responseCode, response)
    {
    }
}

/// <summary>
/// An http response.
/// </summary>
/// <typeparam name="TId">The id type.</typeparam>
/// <typeparam name="TRequest">The request type.</typeparam>
/// <typeparam name="TResponseCode">The response code type.</typeparam>
/// <typeparam name="TResponse">The response type.</typeparam>
/// <remarks>
/// Records are preferred but domain requires inheritance.
/// </remarks>
/// <param name="requesterId">The requester Id.</param>
/// <param name="request">The request.</param>
/// <param name="responseCode">The response code.</param>
/// <param name="response">The response.</param>
[Serializable]
public class HttpResponse<TId, TRequest, TResponseCode, TResponse>
    : IEquatable<HttpResponse<TId, TRequest, TResponseCode, TResponse>>
{
    /// <summary>
    /// Initializes a new instance of the <see cref="HttpResponse{TId, TRequest, TResponseCode, TResponse}"/> class.
    /// </summary>
    /// <param name="requesterId">The requester Id.</param>
    /// <param name="request">The request.</param>
    /// <param name="responseCode">The response code.</param>
    /// <param name="response">The response.</param>
    public HttpResponse(TId requesterId, TRequest request, TResponseCode responseCode, TResponse response)
    {
        this.RequesterId = requesterId.ThrowIfNull(nameof(requesterId));
        this.Request = request.ThrowIfNull(nameof(request));
        this.ResponseCode = responseCode.ThrowIfNull(nameof(responseCode));
        // Response is stored without a null check and may be null.
        this.Response = response;
    }

    public TId RequesterId { get; }

    public TRequest Request { get; }

    public TResponseCode ResponseCode { get; }

    public TResponse Response { get; }

    public override bool Equals([NotNullWhen(true)] object? obj)
    {
        // Null, or any object that is not this generic type, compares unequal.
        return this.Equals(obj as HttpResponse<TId, TRequest, TResponseCode, TResponse>);
    }

    /// <inheritdoc />
    public bool Equals([NotNullWhen(true)] HttpResponse<TId, TRequest, TResponseCode, TResponse>? other)
    {
        // The response body is not compared. Two responses with the same requester, request and
        // code are equal even if their bodies differ.
        return other is not null
            && this.RequesterId.Equals(other.RequesterId)
            && this.Request.Equals(other.Request)
            && this.ResponseCode.Equals(other.ResponseCode);
    }

    /// <inheritdoc />
    public override int GetHashCode()
    {
        // Combines the same three fields as Equals and leaves out the body, so equal responses
        // hash alike.
        return System.HashCode.Combine(this.RequesterId, this.Request, this.ResponseCode);
    }

    /// <inheritdoc />
    public override string ToString()
    {
        // The body is left out of this text.
        return $"Requester Id: {RequesterId}, Request: {Request}, Response Code: {ResponseCode}";
    }
}
