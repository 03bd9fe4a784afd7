/*
 * Messages for checking a network connection: the request carries a path, optional credentials and
 * a token, and the reply wraps a result. A result is either a success or a failure holding a named
 * ConnectionError, a numeric error code, or both.
 */
using SelreDor.UI.Components.Messaging;
using SelreDor.UI.NetworkFolders.Abstractions.Domain.ValueObjects;

namespace SelreDor.UI.NetworkFolders.Features.ConfigureNetworkDrive;

internal sealed record ValidateNetworkDriveConnection(
    NetworkPath Path,
    NetworkCredentials? Credentials,
    CancellationToken CancellationToken
);

internal sealed record NetworkDriveConnectionValidated(NetworkConnectionResult Result) : IMessage;

internal sealed record NetworkConnectionResult
{
    /// <summary>
    /// True only for Success(), because both failure factories set Error, so any failure reads as
    /// not connected.
    /// </summary>
    public bool Connected => Error is null && !ErrorCode.HasValue;

    public ConnectionError? Error { get; }

    public int? ErrorCode { get; }

    public static NetworkConnectionResult Success() => new();

    public static NetworkConnectionResult Failure(ConnectionError error) => new(error);

    public static NetworkConnectionResult Failure(int errorCode) => new(errorCode);

    private NetworkConnectionResult(ConnectionError error)
        => Error = error;

    /// <summary>
    /// Error is also set to UNKNOWN so callers reading Error always get a description;
    /// Failure(1234) gives ErrorCode 1234, Error UNKNOWN and Connected false.
    /// </summary>
    private NetworkConnectionResult(int errorCode)
    {
        ErrorCode = errorCode;
        Error = ConnectionError.UNKNOWN;
    }

    private NetworkConnectionResult()
    {
    }
}

/// <summary>
/// A fixed set of errors: the constructor is private, so only the five static instances below
/// exist, with values 1, 2, 3, 5 and 6, and record equality compares both Value and Description.
/// </summary>
internal sealed record ConnectionError
{
    public static readonly ConnectionError UNKNOWN = new(1, "Unknown error.");

    public static readonly ConnectionError INVALID_PATH = new(2, "Path is invalid.");

    public static readonly ConnectionError INVALID_CREDENTIALS = new(3, "The user name or password is incorrect.");

    public static readonly ConnectionError MULTIPLE_CONNECTIONS = new(5, "Multiple connections to a server or shared resource by the same user, using more than one user name, are not allowed. ");

    public static readonly ConnectionError ACCESS_DENIED = new(6, "User is not allowed to access the resource.");

    public int Value { get; }

    public string Description { get; }

    private ConnectionError(int value, string description)
    {
        Value = value;
        Description = description;
    }
}
