using Ixdalin.Foundation;
using System.Diagnostics.CodeAnalysis;

namespace DMS.Akka.Messages.Events;

/// <summary>
/// An http error.
/// </summary>
/// <remarks>
/// Records are preferred but domain requires inheritance.
/// </remarks>
/// <param name="requesterId">The requester Id.</param>
/// <param name="request">The request.</param>
/// <param name="error">The error.</param>
public sealed class HttpError : HttpError<Guid, Commands.HttpRequestType, Exception>
{
    /// <summary>
    /// Initializes a new instance of the <see cref="HttpError"/> class.
    /// </summary>
    /// <param name="requesterId">The requester Id.</param>
    /// <param name="request">The request.</param>
    /// <param name="error">The error.</param>
    public HttpError(Guid requesterId, Commands.HttpRequestType request, Exception error)
        : base(requesterId, request, error)
    {
    }
}

/// <summary>
/// An http error.
/// </summary>
/// <typeparam name="TId">The id type.</typeparam>
/// <typeparam name="TRequest">The request type.</typeparam>
/// <typeparam name="TError">The error type.</typeparam>
/// <remarks>
/// Records are preferred but domain requires inheritance.
/// </remarks>
/// <param name="requesterId">The requester Id.</param>
/// <param name="request">The request.</param>
/// <param name="error">The error.</param>
[Serializable]
public class HttpError<TId, TRequest, TError>
    : IEquatable<HttpError<TId, TRequest, TError>>
{
    /// <summary>
    /// Initializes a new instance of the <see cref="HttpError{TId, TRequest, TError}"/> class.
    /// </summary>
    /// <param name="requesterId">The requester Id.</param>
    /// <param name="request">The request.</param>
    /// <param name="error">The error.</param>
    public HttpError(TId requesterId, TRequest request, TError error)
    {
        this.RequesterId = requesterId.ThrowIfNull(nameof(requesterId));
        this.Request = request.ThrowIfNull(nameof(request));
        this.Error = error.ThrowIfNull(nameof(error));
    }

    public TId RequesterId { get; }

    public TRequest Request { get; }

    public TError Error { get; }

    public override bool Equals([NotNullWhen(true)] object? obj)
    {
        // Null, or any object that is not this generic type, compares unequal.
        return this.Equals(obj as HttpError<TId, TRequest, TError>);
    }

    /// <inheritdoc />
    public bool Equals([NotNullWhen(true)] HttpError<TId, TRequest, TError>? other)
    {
        // Exception does not override Equals, so two errors are equal only when they hold the same
        // exception instance.
        return other is not null
            && this.RequesterId.Equals(other.RequesterId)
            && this.Request.Equals(other.Request)
            && this.Error.Equals(other.Error);
    }

    /// <inheritdoc />
    public override int GetHashCode()
    {
        // Hashes the same three fields that Equals compares, so equal errors always hash alike.
        return System.HashCode.Combine(this.RequesterId, this.Request, this.Error);
    }

    /// <inheritdoc />
    public override string ToString()
    {
        return $"Requester Id: {this.RequesterId}, Request: {this.Request}, Error: {this.Error}";
    }
}
